/*
 * Provides a Windows Forms user control that hosts a WPF view in a docked panel and builds the
 * client device behind it. BuildDevice loads a package, registers it with the dependency
 * container, looks up the device definition for _DtmName, resolves the client device type and
 * loads the language resources. NotifyDTMBOEvent routes named string events to the language,
 * online-state and upload handlers, which pass work on to the hosted view and the device.
 * OnUploadFinished and Dispose move onto the hosted element's dispatcher thread when called from
 * another thread. Derived classes supply the package information and the view and device
 * initialisation.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Device;
    using SOLRELIO.DeviceRegister;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms.Integration;
    using System.Windows.Threading;

    public abstract class ActivexBase: System.Windows.Forms.UserControl
    {
        protected string _AbsolutePath = string.Empty;
        protected SOLRELIOElementHost _CtrlHost;   
        protected SOLRELIO.Util.ILogger _Log;
        protected IActiveXView _View;
        protected string _InvokeID = string.Empty;
        protected IClientDevice _Device;
        protected string _FunctionCall = string.Empty;   
        protected string _DtmName = string.Empty;
        /// <summary>
        /// Default language id; it is used to build the resource file name until a LanguageChanged
        /// event replaces it.
        /// </summary>
        protected int _LanguageID = 1033; 
        protected string _SystemTag = string.Empty;
        protected SOLRELIOContainer _SOLRELIOContainer;
        protected OperationMode _OperationMode;
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Panel panelContainer;

        public delegate void InvokeDelegate();
        public ActivexBase()
        {
            InitializeComponent();                            
        }

        protected void OnUploadFinished()
        {
            if (_CtrlHost == null || _CtrlHost.Child == null)
            {
                _Log.Error("ActivexBase:: OnUploadFinished : Element Host is null", LogType.FileOnly);
                return;
            }
            // When called off the WPF element's thread, the method queues itself on that element's
            // dispatcher and returns at once, so the refresh runs later on the element's thread.
            if (_CtrlHost.Child.Dispatcher.CheckAccess())
            {
                IActiveXView ctrlView = _CtrlHost.Child as IActiveXView;
                if (ctrlView == null)
                {
                    _Log.Error("ActivexBase:: OnUploadFinished : Container Host is null", LogType.FileOnly);
                    return;
                }
                ctrlView.Refresh();
            }
            else
            {
                _CtrlHost.Child.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OnUploadFinished();
                }));
            }
        }

        protected void OnOnlineStateChanged(bool state)
        {
            // Ignored entirely when there is no device or it is in OFF mode, so the view and the
            // communication status keep their previous state.
            if (_Device == null || _Device.OperationMode == OperationMode.OFF)
            {
                return;
            }

            if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                IActiveXView ctrlView = _CtrlHost.Child as IActiveXView;
                if (ctrlView != null)
                {
                    ctrlView.OnOnlineStateChanged(state);
                }
            }

            // The status is set after the view is notified, and the feature manager, if present,
            // is expired every time a state is applied.
            _Device.DeviceCommunicationStatus = state == true ? CommunicationStatus.ONLINE : CommunicationStatus.OFFLINE;
            // Expire the feature manager if exists
            if (_Device.FeatureManager != null)
            {
                _Device.FeatureManager.Expire();
            }
        }

        protected void OnLanguageChanged(int languageID)
        {
            // The id is stored even when no resource provider exists, so a later
            // LoadResourceProvider uses the new language.
            _LanguageID = languageID;
            if (_Device == null || _Device.ResourceProvider == null)
            {
                return;
            }

            // Call Device's On Language Changed.
            _Device.ResourceProvider.OnLanguageChanged(languageID.ToString());
        }

        public void NotifyDTMBOEvent(string eventName, string eventParameter)
        {
            // Event names are compared exactly, and unrecognised names are ignored; a parameter
            // that cannot be parsed is logged without changing state. bool.TryParse accepts "true"
            // or "false" in any letter case.
            if (eventName == "LanguageChanged")
            {
                int languageID;
                if (int.TryParse(eventParameter, out languageID))
                {
                    this.OnLanguageChanged(languageID);
                }
                else
                {
                    _Log.Error(string.Format("ActivexBase::NotifyDTMBOEvent: LanguageId : {0} is not converted.", eventParameter), LogType.FileOnly);
                    return;
                }
            }
            else if (eventName == "OnlineStateChanged")
            {
                bool onlineState = false;
                if (bool.TryParse(eventParameter, out onlineState))
                {
                    this.OnOnlineStateChanged(onlineState);
                }
                else
                {
                    _Log.Error(string.Format("ActivexBase::NotifyDTMBOEvent: Online state {0} is not converted.", eventParameter), LogType.FileOnly);
                    return;
                }

            }
            else if (eventName == "UploadFinished")
            {
                OnUploadFinished();
            }
        }

        private void LoadResourceProvider()
        {
            if (_Device == null || _Device.ResourceProvider == null)
            {
                _Log.Error(string.Format("ActivxBase::LoadResourceProvider: Failed to load the resource file for the language ID {0}. Device object or Resource provider object is null", _LanguageID), LogType.FileOnly);
                return;
            }
            // For example, the default id 1033 gives "_1033.Application.lang"; a failed load is
            // only logged.
            string langFile = string.Format("_{0}.Application.lang", _LanguageID);
            if (!_Device.ResourceProvider.Load(langFile))
            {
                _Log.Error(string.Format("ActivxBase::OnLanguageChanged: Failed to load the resource file for the language ID {0}", _LanguageID), LogType.FileOnly);
            }
        }

        public virtual bool PrepareToRelease()
        {
            bool canClose = true;
            if (_Device != null && _Device.WidgetCollection != null)
            {
                // Any hosted widget that is a MethodWidget blocks closing: the user is told a
                // method is in progress, and false is returned without asking the view.
                IWidgetController methodWidget = _Device.WidgetCollection.Where(W => W != null && W.Widget != null && W.Widget is MethodWidget).FirstOrDefault();
                if (methodWidget != null)
                {
                    // Show message that method is progress.
                    _Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", MessageButtons.OK, MessageType.Error, MessageDefault.One, false);
                    return canClose = false;
                }
            }
            if (_CtrlHost != null)
            {
                if (_CtrlHost.Child != null)
                {
                    IActiveXView ctrlView = _CtrlHost.Child as IActiveXView;
                    if (ctrlView != null)
                    {
                        // Otherwise the view decides; with no hosted view, canClose stays true.
                        canClose = ctrlView.PrepareToRelease();
                    }
                }
            }
            return canClose;
        }
        protected virtual bool BuildDevice()
        {
            bool result = false;
            // Each step depends on the one before: package, then type loader, then container
            // registrations, then the registry resolved from that container. Any failure logs and
            // returns false before _Device is assigned.
            DPIPackage package = new DPIPackage(GetPackageAssemblyInfo(), _Log);
            result = package.Load();

            if (!result)
            {
                _Log.Error("ActiveXBase::BuildDevice:Build Device Failed. Failed to Load the Package Assembly, Returning False", LogType.FileOnly);
                return result;
            }

            // Create Type Loader
            TypeLoader loader = new TypeLoader(package, _Log);

            // Register with unitycontainer
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<IDPIPackage>(package);
                _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<ITypeLoader>(loader);
                _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<ILogger>(_Log);

            // The registrations above come first, so the container already holds them when the
            // registry is resolved.
            DeviceRegistry registry = _SOLRELIOContainer.Resolve<DeviceRegistry>();
            result = registry.Load();
            if (!result)
            {
                _Log.Error("ActiveXBase::BuildDevice: Build Device Failed. Failed to Load DeviceRegistry configuration and returning False", LogType.FileOnly);
                return result;
            }

            // The definition is chosen by _DtmName, so that field has to be set before BuildDevice
            // runs.
            DeviceDefinition deviceDefinition = registry.GetDeviceDefinition(_DtmName);
            if (deviceDefinition == null)
            {
                _Log.Error(string.Format("ActiveXBase::BuildDevice: Build Device Failed. Device Definition for tag {0} is not found in device registry.", _DtmName), LogType.FileOnly);
                return false;
            }

            if (deviceDefinition.ClientDeviceDefinition == null)
            {
                _Log.Error(string.Format("ActiveXBase::BuildDevice: Build Device Failed. Client Device Definition for tag {0} is not found in device registry.", _DtmName), LogType.FileOnly);
                return false;
            }

            if (string.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.Type))
            {
                _Log.Error(string.Format("ActiveXBase::BuildDevice: Build Device Failed. Client Device Type attribute is not defined for the tag {0} .", _DtmName), LogType.FileOnly);
                return false;
            }

            string typeToLoad = deviceDefinition.ClientDeviceDefinition.Type;

            // Load the Type
            Type clientDeviceType = loader.LoadType(typeToLoad);
            if (clientDeviceType == null)
            {
                _Log.Error(string.Format("ActiveXBase::BuildDevice: Build Device Failed. Failed to load the type {0}", typeToLoad), LogType.FileOnly);
                return false;
            }

            // Register Type
            _SOLRELIOContainer.RegisterInstance<DeviceDefinition>(deviceDefinition);
            // The loaded type is registered against IClientDevice just before resolving, so the
            // resolve below creates an instance of the type named in the definition.
            _SOLRELIOContainer.RegisterTypeWithLifetimeManager(typeof(IClientDevice), clientDeviceType);

            // Create Client Device Instance
            _Device = _SOLRELIOContainer.Resolve<IClientDevice>();
            if (_Device == null)
            {
                _Log.Error(string.Format("ActiveXBase :: BuildDevice: Build Device Failed. Unable to create instance for the type {0}", typeToLoad), LogType.FileOnly);
                return false;
            }
            // Load Resource Provider
            LoadResourceProvider();
            // result is true here, since every failing step has already returned; a failed
            // language file load does not change it.
            return result;
        }

        protected abstract bool IntializeDevice();

        protected abstract void OnClose();

        /// <summary>
        /// _View has to be assigned before a control is added to the panel, because this handler
        /// subscribes to its Close event without a null check.
        /// </summary>
        private void OnViewObjectAdded(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            // Subscribe Close
            _View.Close += new CloseEventDelegate(OnClose);
        }

        protected abstract bool InitializeAboutView();

        protected virtual bool InitializeChannelParameterizeView()
        {
            return false;
        }

        protected abstract bool SaveRequest();

        protected abstract bool InitializeParameterizeView();

        protected abstract SOLRELIO.Core.AssemblyPackageInformation GetPackageAssemblyInfo();

         /// <summary>
         /// Does nothing when disposing is false. The host, panel and designer components are
         /// released only when a host exists; the base dispose and a forced full collection run in
         /// either case.
         /// </summary>
         private void CleanUpActiveXControl(bool disposing)
        {
            if (disposing)
            {
                if (_CtrlHost != null)
                {
                    panelContainer.ControlAdded -= new System.Windows.Forms.ControlEventHandler(this.OnViewObjectAdded);
                    if (_View != null)
                    {
                        _View.Close -= new CloseEventDelegate(this.OnClose);
                    }
                    // The host is disposed and detached before the panel is disposed, and both
                    // fields are cleared, so a second pass skips this block.
                    _CtrlHost.Dispose();
                    _CtrlHost.Parent = null;
                    this.panelContainer.Controls.Remove(_CtrlHost);
                    this.panelContainer.Dispose();
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    _CtrlHost = null;
                    this.panelContainer = null;
                }

                base.Dispose(disposing);
                GC.Collect();
                GC.WaitForFullGCComplete();
            }
        }
         /// <summary>
         /// Clean up any resources being used.
         /// </summary>
         /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
         protected override void Dispose(bool disposing)
         {
             // When the hosted element belongs to another thread, cleanup is queued on its
             // dispatcher, and Dispose returns before the cleanup has run.
             if (_CtrlHost != null && _CtrlHost.Child != null)
             {
                 if (_CtrlHost.Child.Dispatcher.CheckAccess())
                 {
                     CleanUpActiveXControl(disposing);
                 }
                 else
                 {
                     _CtrlHost.Child.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
                     {
                         CleanUpActiveXControl(disposing);
                     });
                 }
             }
             else
             {
                 CleanUpActiveXControl(disposing);
             }
         }
 
         #region Component Designer generated code
 
         /// <summary>
         /// Required method for Designer support - do not modify
         /// the contents of this method with the code editor.
         /// </summary>
         private void InitializeComponent()
         {
             this.SuspendLayout();
             // 
             // ActivexBase
             // 
             this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
             this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
             this.Name = "ActivexBase";
             // Create the hosting panel container
             this.panelContainer = new System.Windows.Forms.Panel();
             this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
             this.panelContainer.Location = new System.Drawing.Point(0, 0);
             this.panelContainer.Name = "panelContainer";
             this.panelContainer.Size = new System.Drawing.Size(750, 600);
             this.panelContainer.TabIndex = 0;
             this.Controls.Add(this.panelContainer);
             this.ResumeLayout(false);
 
             // Subscribe on controll added
             panelContainer.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnViewObjectAdded);
         }
 
         #endregion
    }
}
