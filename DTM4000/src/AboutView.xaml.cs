/*
 * Fills an about panel for one of three instrument models. The constructor stores the device
 * object, invoke id and logger, and Initialize must be called afterwards. Initialize reads the
 * model name from the device, sets the name and version text from label keys that match that
 * model, then chooses the model's picture and where it sits. An unknown model leaves the text and
 * picture unset, makes Initialize return false and writes an error to the log. The Close button
 * raises the Close event, and Dispose drops the picture.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.HART;
using DTM4000;
using System.Windows.Media.Imaging;
using SOLRELIO.Util;


namespace DTM4000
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
        private I4000DeviceDTM _Dtm;
        private SOLRELIO.Util.ILogger _Log;
        private SOLRELIO.Controls.CloseEventDelegate _OnClose;

        public AboutView(I4000DeviceDTM dtm, string invokeId, SOLRELIO.Util.ILogger logger)
        {
            // InitializeComponent must run first so that deviceName, version and image exist
            // before Initialize writes to them.
            this.InitializeComponent();
            _Log = logger;
            _Dtm = dtm;
            _InvokeID = invokeId;
        }
        public bool Initialize(string menu)
        {
            bool bRet = false;

            // GetDeviceTag runs whatever ApplyLabels returns, because each method looks up the
            // model name on its own.
            bRet = this.ApplyLabels();
            GetDeviceTag();
            if (!bRet)
            {
                // This is reached only when the model name matched none of the three known models.
                _Log.Error(String.Format("AboutView :: Initialize : Failed to initialize About View and failed to get the string for {0} and {1}",
                                        "res_DeviceName", "res_Version"),
                            SOLRELIO.Util.LogType.ULTRA);
                return bRet;
            }

            return (bRet);

        }
        //To change DTM image while changing 4000 Device Model
        #region GetDeviceTag
        private void GetDeviceTag()
        {
            string DTMTAG = _Dtm.GetDTMData("DtmName", "");
            // Each model gets its own picture and margin, because the pictures differ in size and
            // placement: the base model sits at 70 left and 20 top, while the TT picture sits at
            // 237 left and 5 top. An unmatched name leaves the image without a source.
            if (DTMTAG.Equals("Zendazo Series 4000 HART"))
            {
                image.Source =  new BitmapImage(new Uri("pack://application:,,,/DTM4000;component/DTM UI/4000Series_Device.png"));
                image.Margin = new Thickness(70,20, 0, 0);
            }
            //To check for 4000 dtm and add new series as TT
            else if (DTMTAG.Equals("Zendazo Series TT-4000 HART"))
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DTM4000;component/DTM UI/4000Device_IconTT.png"));
                image.Margin = new Thickness(237, 5, 0, 0);
            }

            //To check for 4000 dtm and add new series as DP
            else if (DTMTAG.Equals("Zendazo Series DP-4000 HART"))
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DTM4000;component/DTM UI/4000Device_IconDP.png"));
                image.Margin = new Thickness(150, -50, 0, 0);
            }
        }
        #endregion GetDeviceTag

        /// <summary>
        /// Applies the labels to the wpf component in the About form.
        /// </summary>
        private bool ApplyLabels()
        {
            bool bRet = false;

            string DTMTAG = _Dtm.GetDTMData("DtmName", "");

            //To set the label to About View for 4000 dtm
            if (DTMTAG.Equals("Zendazo Series 4000 HART"))
            {
                // All three models share the res_Version key, and only the device-name key changes
                // from one model to the next.
                deviceName.Text = _Dtm.GetDTMData("ParameterLabel", "res_DeviceName");
                version.Text = _Dtm.GetDTMData("ParameterLabel", "res_Version");
                bRet = true;
            }
            //To get string for TT series
            else if (DTMTAG.Equals("Zendazo Series TT-4000 HART"))
            {
                deviceName.Text = _Dtm.GetDTMData("ParameterLabel", "res_DeviceNameTT");
                version.Text = _Dtm.GetDTMData("ParameterLabel", "res_Version");
                bRet = true;
            }
            //To get string for DP series
            else if (DTMTAG.Equals("Zendazo Series DP-4000 HART"))
            {
                deviceName.Text = _Dtm.GetDTMData("ParameterLabel", "res_DeviceNameDP");
                version.Text = _Dtm.GetDTMData("ParameterLabel", "res_Version");
                bRet = true;
            }
            // This is true only when one of the three branches ran.
            return (bRet);
        }

        public void OnOnlineStateChanged(bool state)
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does any work: it clears the bitmap source and the field so the
        /// picture is no longer referenced here. When isDisposable is false, nothing happens.
        /// </summary>
        protected void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (image != null)
                {
                    if (image.Source != null)
                    {
                        image.Source = null;
                    }
                    image = null;
                }

            }
        }
        /// <summary>
        /// Wired to the Close button's Click in the markup. The null check means a click with no
        /// subscriber does nothing instead of throwing.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            if (null != _OnClose)
            {
                _OnClose();
            }
        }

    }
}
