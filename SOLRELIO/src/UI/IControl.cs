using System;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{         
    /// <summary>
    /// This interface represents a control.
    /// </summary>
    public interface IControl : IDisposable
    {
        /// <summary>
        /// A reference to the definition of this control object.
        /// </summary>
        ControlDefinition Definition { get; set; }

        /// <summary>
        /// This interface getter method returns the current instance of the controller for this control.
        /// </summary>
        /// <returns>The controller that controls the current instance of the control.</returns>
        IWidgetController Controller { get; set; }

        /// <summary>
        /// This interface getter method returns the current device that the control this object belongs to.
        /// </summary>
        /// <returns>The Device that this control belongs to.</returns>
        IClientDevice Device { get; set; }

        /// <summary>
        /// This interface member gets and sets the value for Enabled.Enabled specifies whether the  
        /// widget responds to user interaction.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// This interface member gets and sets the value for Visible.Visible specifies 
        /// whether  the widget is displayed. 
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// This interface member provides Logger object.
        /// </summary>
        ILogger Logger { get; set; }

        /// <summary>
        /// initializes the control
        /// </summary>
        void Initialize();

        /// <summary>
        /// closes the control
        /// </summary>
        void Close();

        void OnCultureChanged(string culture);      
    }
}
