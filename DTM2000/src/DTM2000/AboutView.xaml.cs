/*
 * Fills the about panel of the 2000 series. The constructor stores the back-end object, invoke id
 * and logger, and Initialize must be called afterwards. Initialize sets the device name and version
 * text from the label keys res_DeviceName and res_Version, and shows the device picture. The Close
 * button raises the Close event, and Dispose drops the picture.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using SOLRELIO.Util;

namespace DTM2000
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : System.Windows.Controls.UserControl, SOLRELIO.Controls.IActiveXView, IDisposable
    {
        /// <summary>
        /// Close wraps the private _OnClose delegate, so outside code can add or remove handlers
        /// but cannot invoke it.
        /// </summary>
        public event SOLRELIO.Controls.CloseEventDelegate Close
        {
            add { _OnClose += value; }
            remove { _OnClose -= value; }
        }

        string _InvokeID = String.Empty;
        private I2000DeviceDTM _Dtm;
        private ILogger _Log;
        private SOLRELIO.Controls.CloseEventDelegate _OnClose;

        public AboutView( I2000DeviceDTM dtm, string invokeId, ILogger logger )
        {
            this.InitializeComponent();
            _Log = logger;
            _Dtm = dtm;
            _InvokeID = invokeId;
        }

        /// <summary>
        /// Applies the labels and the picture; the 2000 series has one device, so it always succeeds.
        /// </summary>
        public bool Initialize( string menu )
        {
            deviceName.Text = _Dtm.GetDTMData( "ParameterLabel", "res_DeviceName" );
            version.Text = _Dtm.GetDTMData( "ParameterLabel", "res_Version" );
            image.Source = new BitmapImage( new Uri( "pack://application:,,,/DTM2000;component/DTM UI/2000Series_Device.png" ) );
            image.Margin = new Thickness( 70, 20, 0, 0 );
            return true;
        }

        public void OnOnlineStateChanged( bool state )
        {
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Always true, so this view never holds up its own release.
        /// </summary>
        public bool PrepareToRelease()
        {
            return true;
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Clears the bitmap source so the picture is no longer referenced here.
        /// </summary>
        protected void Dispose( bool isDisposable )
        {
            if( isDisposable && image != null )
            {
                image.Source = null;
                image = null;
            }
        }

        /// <summary>
        /// Wired to the Close button's Click in the markup.
        /// </summary>
        private void OnCancel( object sender, RoutedEventArgs e )
        {
            if( null != _OnClose )
            {
                _OnClose();
            }
        }
    }
}
