using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Device;

namespace SOLRELIO.UI
{
    /// <summary>
    /// interface to create widget and all the controls within it.
    /// </summary>
    /// <remarks>All widgets and their controls are same, except that they have different containers.
    /// For example, a data widget has a container called layout, which defines the layout of
    /// the widget. It contains controls like Labels, DataTables etc. These data widgets and the
    /// controls which they contain are same across devices. This Interface creates all the widgets and controls.
    /// </remarks>
    public interface IControlFactory
    {
        /// <summary>
        /// This method creates a widget based on the specifications provided by controlDefntion   
        /// </summary>
        /// <param name="device">Clientdevice pointer</param>
        /// <param name="controlDefinition">Definition</param>
        /// <returns></returns>
        IWidget CreateWidget(IClientDevice device, ControlDefinition controlDefinition);

        /// <summary>
        /// This method Creates a control based on the specifications provided by controlDefntion
        /// </summary>
        /// <param name="widget">The widget</param>
        /// <param name="controlDefinition">The control definition</param>
        /// <returns>The control</returns>
        IControl CreateControl(IWidgetController widget, ControlDefinition controlDefinition);

        bool Initialize(IDPIPackage package, string ctrlDictionaryPath);
    }
}
