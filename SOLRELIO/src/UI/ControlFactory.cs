/*
 * Builds WPF controls and widgets from control definitions by finding a DataTemplate whose
 * resource key is the definition's TypeOf and instantiating its content. The factory is itself a
 * UserControl so that dictionaries loaded by Initialize can be merged into its Resources and found
 * with FindResource. Initialize therefore has to run before templates from such a dictionary can
 * be selected. CreateWidget registers a new widget's controller with the device. CreateControl
 * wires a control to an existing widget controller and applies the enable and visibility rules,
 * which combine the definition's flags with feature-set checks and the device's observer state.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Creates a WPF control based on the 'definition'. 
    /// Loads necessary resource dictionary object(s) based on definition passed.
    /// </summary>
    public class ControlFactory : UserControl, IControlFactory
    {
        #region Protected Data Members

        /// <summary>
        /// Log pointer.
        /// </summary>
        protected ILogger _Log;

        #endregion Protected Data Members

        #region Constructors & Destructor

        /// <summary>
        /// Parameterized Constructor.
        /// </summary>
        /// <param name="log"><seealso cref="ILogger"/> object.</param>
        public ControlFactory(ILogger log)
        {
            _Log = log;
        }

        #endregion Constructors & Destructor

        #region Logic

        /// <summary>
        /// Selects a specific data template based on the control name.
        /// </summary>
        /// <param name="ctrlDefinition"><see cref="ControlDefinition"/>object.</param>
        /// <returns></returns>
        protected virtual DataTemplate SelectTemplate(ControlDefinition ctrlDefinition)
        {
            DataTemplate dataTemplate = null;

            if (ctrlDefinition == null)
            {
                _Log.Error("ControlFactory::SelectTemplate: Failed to get the Data Template. Control definition is Null or Empty.", LogType.Application);
                return dataTemplate;
            }

            if (string.IsNullOrEmpty(ctrlDefinition.TypeOf))
            {
                _Log.Error("ControlFactory::SelectTemplate: Failed to get the Data Template. Control definition doesn't have resource definition.", LogType.Application);
            }
            else
            {
                try
                {
                    // FindResource searches this element's resources, merged dictionaries
                    // included, then further up the tree and the application. A missing key throws
                    // the exception caught below, and a resource of another type comes back null
                    // through the as cast.
                    object obj = this.FindResource(ctrlDefinition.TypeOf);
                    if (null != obj)
                    {
                        dataTemplate = obj as DataTemplate;
                    }
                }
                catch (ResourceReferenceKeyNotFoundException ex)
                {
                    _Log.Error(string.Format("ControlFactory::SelectTemplate:Failed to get the Data Template. Resource Key {0} not found. \n Detailed information \n {1}",
                        ctrlDefinition.TypeOf, ex.Message), LogType.Application);
                }
            }
            return dataTemplate;
        }

        /// <summary>
        /// Creates a widget from the data template of the control definition and adds its controller to the device.
        /// </summary>
        /// <param name="device"><see cref="IClientDevice"/> object </param>
        /// <param name="controlDefinition"><see cref="ControlDefinition"/> object </param>
        /// <returns></returns>
        public IWidget CreateWidget(IClientDevice device, ControlDefinition controlDefinition)
        {
            if (controlDefinition == null)
            {
                _Log.Error("ControlFactory :: CreateWidget: DataTemplate is not found. controlDefinition is NUll."
                    , LogType.Application);
                return null;
            }

            // TypeOf selects the template; Name appears only in log messages.
            DataTemplate dataTemplate = SelectTemplate(controlDefinition);
            if (dataTemplate == null)
            {
                _Log.Error(string.Format("ControlFactory::CreateWidget: DataTemplate is not found. Name = {0}, Type = {1}"
            , controlDefinition.Name, controlDefinition.TypeOf), LogType.Application);
                return null;
            }

            // LoadContent builds a new element tree from the template on each call, so every
            // widget is its own instance.
            UIElement param = dataTemplate.LoadContent() as UIElement;
            if (param == null)
            {
                _Log.Error(string.Format("ControlFactory::CreateWidget:Failed to load DataTemplate. Name = {0}, Type = {1}"
                    , controlDefinition.Name, controlDefinition.TypeOf), LogType.Application);
                return null;
            }

            if (param is IControl)
            {
                IControl control = param as IControl;
                // Definition and Device are set before Initialize so the control can use them
                // there.
                control.Definition = controlDefinition;
                control.Device = device;
                control.Initialize();

                // The controller is added to the device before returning. If the element is not
                // also an IWidget, the cast gives null even though the controller was added.
                device.AddWidget(control.Controller);
                return param as IWidget;
            }
            else
            {
                _Log.Error(string.Format("ControlFactory::CreateWidget:Control is not a IControl: Name = {0}, type = {1}", controlDefinition.Name, controlDefinition.TypeOf), LogType.Application);
            }
            return null;
        }

        /// <summary>
        /// Enables or Disables the control.
        /// </summary>
        /// <param name="control"><see cref="IControl"/> object</param>
        public virtual void ApplyEnableRule(IControl control)
        {

            if (control == null)
            {
                return;
            }

            if (control.Definition == null)
            {
                return;
            }

            // The rules run in order and later ones override earlier ones: the definition's
            // Enabled flag, then Access, then EnableIf, then observer mode. Enabled false with
            // Access "ReadWrite" and a matching EnableIf ends enabled, unless the device is an
            // observer.
            control.Enabled = control.Definition.Enabled;
            if (!string.IsNullOrEmpty(control.Definition.Access))
            {
                // Access "Read" disables the control and returns at once, so neither EnableIf nor
                // the observer check runs. Matching is case-sensitive, and any other Access value
                // leaves the flag as it is.
                if (control.Definition.Access == "Read")
                {
                    control.Enabled = false;
                    return;
                }
                else if (control.Definition.Access == "ReadWrite")
                {
                    control.Enabled = true;
                }
            }

            // EnableIf is checked against the device's feature set, and only when the control has
            // a device.
            if (!string.IsNullOrEmpty(control.Definition.EnableIf) && control.Device != null)
            {
                control.Enabled = control.Device.IsFeatureSetMatch(control.Definition.EnableIf);
            }

            if (control.Device != null)
            {
                // An observer device disables every control that reaches this point, whatever the
                // earlier rules chose.
                bool isObserver = control.Device.IsObserver();
                if (isObserver)
                {
                    control.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Makes the control Visible or InVisible
        /// </summary>
        /// <param name="DPIControl"> <see cref="IControl"/> object</param>
        public void ApplyVisibleRule(IControl DPIControl)
        {
            if (DPIControl == null)
            {
                return;
            }

            if (DPIControl.Definition == null)
            {
                return;
            }

            // Visibility starts from the definition and is replaced by the IncludeIf feature match
            // when both IncludeIf and a device are present.
            DPIControl.Visible = DPIControl.Definition.Visible;
            if (!string.IsNullOrEmpty(DPIControl.Definition.IncludeIf) && DPIControl.Device != null)
            {
                DPIControl.Visible = DPIControl.Device.IsFeatureSetMatch(DPIControl.Definition.IncludeIf);
            }
        }

        /// <summary>
        /// Creates the control, configure and initialize. Do not override this method.
        /// </summary>
        /// <param name="widget"><see cref="IWidgetController"/> object</param>
        /// <param name="controlDefinition"><see cref="ControlDefinition"/> object</param>
        /// <returns></returns>
        public IControl CreateControl(IWidgetController widget, ControlDefinition controlDefinition)
        {
            IControl control = null;
            // The template is chosen by TypeOf, as in CreateWidget; widget must not be null, since
            // its Device is copied onto the control below.
            DataTemplate dataTemplate = SelectTemplate(controlDefinition);
            if (dataTemplate == null)
            {
                _Log.Error(string.Format("DataTemplate is not found. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf), LogType.Application);
                return control;
            }
            // Unlike CreateWidget, the template content itself must be an IControl; otherwise null
            // is returned.
            control = dataTemplate.LoadContent() as IControl;
            if (control == null)
            {
                _Log.Error(string.Format("Failed to load DataTemplate. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf), LogType.Application);
                return control;
            }

            if (control is UIElement)
            {
                // Local tab navigation keeps tab order resolved within the control's own subtree.
                KeyboardNavigation.SetTabNavigation(control as UIElement, KeyboardNavigationMode.Local);
            }

            control.Definition = controlDefinition;
            control.Controller = widget;
            control.Device = widget.Device;
            control.Logger = _Log;
            // Initialize runs before the rules, so ApplyEnableRule and ApplyVisibleRule have the
            // last word on Enabled and Visible.
            control.Initialize();

            ApplyEnableRule(control);
            ApplyVisibleRule(control);

            // The control is handed to the widget controller only once it is fully configured.
            widget.AddControl(control);
            return control;
        }


        /// <summary>
        /// Initialize String resource and data template.
        /// </summary>
        /// <param name="package">Package Pointer to Application</param>
        /// <param name="ctrlDictionaryPath">Control Dictionary Path</param>
        /// <returns>Returns true on success and failure otherwise</returns>
        public bool Initialize(IDPIPackage package, string ctrlDictionaryPath)
        {
            bool retVal = false;
            if (package == null)
            {
                _Log.Error("DeviceControlFactory:: Initialize:Failed to load Resource Dictionary file. DPI Package pointer is null", LogType.Application);
                return retVal;
            }

            if (string.IsNullOrEmpty(ctrlDictionaryPath))
            {
                _Log.Error("DeviceControlFactory:: Initialize:Failed to load Resource Dictionary file. Control Dictionary resource name is null or empty", LogType.Application);
                return retVal;
            }

            // The package supplies the dictionary as a stream, which the using block disposes.
            using (Stream dictionaryStream = package.GetFileStream(ctrlDictionaryPath))
            {
                if (dictionaryStream != null)
                {
                    // The stream must hold XAML whose root is a ResourceDictionary. A parse error
                    // or a different root type throws, and nothing here catches it.
                    ResourceDictionary resourceDictionary = (ResourceDictionary)XamlReader.Load(dictionaryStream);

                    // Each successful call merges one more dictionary; for a key defined in
                    // several, WPF uses the most recently added one.
                    this.Resources.MergedDictionaries.Add(resourceDictionary);

                    retVal = true;

                    dictionaryStream.Close();
                }
                else
                {
                    _Log.Error(string.Format("DeviceControlFactory:: Initialize:Failed to load Control Dictionary file {0} , UI May not load properly.", ctrlDictionaryPath), LogType.Application);
                }
            }

            return retVal;
        }

        #endregion Logic
    }
}
