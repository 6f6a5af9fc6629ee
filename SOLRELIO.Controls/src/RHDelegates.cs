/*
 * Declares the contracts for embedded views and widget launchers, the delegate signatures used for
 * close, overlay and selection events, and the spin control direction enums.
 */
using System.Windows.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;
using System;

namespace SOLRELIO.Controls
{
    public interface IActiveXView : IDisposable
    {
        bool Initialize(string menuName);

        void OnOnlineStateChanged(bool state);

        void Refresh();

        bool PrepareToRelease();

        /// <summary>
        /// Uses the parameterless CloseEventDelegate declared below.
        /// </summary>
        event CloseEventDelegate Close;
    }

    public interface IWidgetLauncher : IDisposable
    {
        IClientDevice Device { get; set; }

        void Launch(string widgetName);
        
        void Remove(string widgetName);

        void RemoveAll();
    }

    public delegate void CloseEventDelegate();
    public delegate void CloseOverlayEventHandler(object sender);
    public delegate void CloseMethodOverlayEventHandler(object sender);
    public delegate void OverlayFinishMethodEventHandler(object sender, IMethodPage currentPage);
    public delegate void SelectionChangedDelegate(object sender, SelectionChangedEventArgs e);

    #region spin control

        public enum SpinDirection
        {
            Increase,
            Decrease
        }
        
        /// <summary>
        /// As a flags enum, values combine bitwise: Increase | Decrease gives 3, meaning both
        /// directions are allowed, and None (0) means neither.
        /// </summary>
        [Flags]
        public enum ValidSpinDirections
        {
            None = 0,
            Increase = 1,
            Decrease = 2,
        }

    #endregion
}
