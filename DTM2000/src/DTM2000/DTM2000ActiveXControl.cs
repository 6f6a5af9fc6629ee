/*
 * Provides the COM-hosted user interface control that the frame opens for this device family. Init
 * keeps the back-end object, sets up a logger and a dependency container, and reads the tag, name
 * and function call. It then posts InvokeActiveX to the UI thread. InvokeActiveX deserializes the
 * view definition, builds either the about view or the parameter view, hosts that WPF view in a
 * WinForms panel and registers the control with the back end. Closing runs the other way through
 * OnClose and PrepareToRelease: the back end is told first, then the frame.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using DPI.DTM;
using SOLRELIO.Core;
using System.IO;
using System.Reflection;

namespace DTM2000
{
    /// <summary>
    /// The actiive X user control for the 2000 classic devices.
    /// </summary>
    [Guid("31AF208D-59E1-4247-9897-B239CA944A28")]
    [ProgId("ZENDAZO.DTM2000.UI.V1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DTM2000ActiveXControl : ActivexBase, IDTM2000ActiveControl, IDeviceDTMActiveXControl
    {
        #region Data Member

        /// <summary>
        /// The frame container returned by the back end. It is needed for save requests, close
        /// requests and release notification.
        /// </summary>
        private IFdtContainer _FdtContainer;

        /// <summary>
        /// Set from the UserLevel data when the parameter view is built. It decides whether
        /// PrepareToRelease asks the frame to save.
        /// </summary>
        private FDTUserLevel _UserLevel;

        /// <summary>
        /// The back-end object that was passed to Init. Nearly every method returns early or logs
        /// an error when it is null.
        /// </summary>
        private I2000DeviceDTM _DtmBO;

        /// <summary>
        /// The view definition deserialized in InvokeActiveX. It supplies the mode, the application
        /// ID and the menu for the parameter view.
        /// </summary>
        private ActiveXViewDefinition _ActiveXInformation;

        #endregion

        /// <summary>
        /// Finds the assembly folder the same way as the back end's constructor; the package
        /// information uses it.
        /// </summary>
        public DTM2000ActiveXControl()
        {
            InitializeComponent();

            _AbsolutePath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

            if( _AbsolutePath.Contains("file:\\") )
            {
                _AbsolutePath = _AbsolutePath.Replace( "file:\\", string.Empty );
            }
        }


        /// <summary>
        /// Returns false, and stores nothing, when the DTM is null or is not an I2000DeviceDTM. The
        /// view is not built here: BeginInvoke queues InvokeActiveX on the thread that owns
        /// panelContainer, so Init returns true before the screen exists.
        /// </summary>
        public bool Init( string invokeId, string functionCall, Jigfdt.Fdt100.IDtm dtm )
        {
            bool status = false;

            if( dtm == null || !(dtm is I2000DeviceDTM) )
            {
                return status;
            }

            _InvokeID = invokeId;
            _DtmBO = dtm as I2000DeviceDTM;

            _Log = new DTM2000Logger( _DtmBO );
            _SOLRELIOContainer = new SOLRELIO.Core.SOLRELIOContainer( _Log );
            // The container registers itself and the back-end object, so that views and devices it
            // resolves can reach both.
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<SOLRELIO.UI.IDPIContainer>( _SOLRELIOContainer );

            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<I2000DeviceDTM>( _DtmBO );

            _FdtContainer = _DtmBO.GetFrameContainer();

            _SystemTag = _DtmBO.GetDTMData( "SystemTag", "" );
            
            _FunctionCall = functionCall;

            _DtmName = _DtmBO.GetDTMData( "DtmName", "" );

            panelContainer.BeginInvoke( new SOLRELIO.Controls.ActivexBase.InvokeDelegate( InvokeActiveX ) );

            return true;
        }


        /// <summary>
        /// The steps run in this order: view definition, operation mode, view, audit sequence, WPF
        /// host, registration. Each step relies on the one before it, and any failure up to the
        /// view stops the launch after logging.
        /// </summary>
        private void InvokeActiveX()
        {
            if( _DtmBO == null )
            {
                return;
            }

            _ActiveXInformation = GetActiveXViewInformation( _FunctionCall );
            if( _ActiveXInformation == null )
            {
                _Log.Error( "DTM2000ActiveXControl :: InvokeActiveX : Failed to launch the user interface as the ActiveX information object is null.", LogType.FILE );
                return;
            }

            _OperationMode = _ActiveXInformation.Mode;

            bool status = false;
            // Only the exact application ID "About" opens the about view. Every other ID opens the
            // parameter view.
            if( _ActiveXInformation.ApplicationID == "About" )
            {
                status = InitializeAboutView();
            }
            else
            {
                status = InitializeParameterizeView();
            }

            if( !status )
            {              
                _Log.Error( "DTM2000ActiveXControl :: InvokeActiveX : Failed to launch the user interface. IView object is failed to initialize.", LogType.FILE );
                return;
            }

            if( !_DtmBO.StartAuditSequence() )
            {
                _Log.Error( "DTM2000ActiveXControl :: InvokeActiveX : StarteAuditSequence is failed.", LogType.FILE );
            }

            // The WPF view is placed inside a WinForms host that fills the panel. If _View is not
            // a FrameworkElement, the cast gives null and the host has no child.
            _CtrlHost = new SOLRELIO.Controls.SOLRELIOElementHost()
            {
                Child = _View as System.Windows.FrameworkElement,
                Dock = DockStyle.Fill
            };

            panelContainer.Controls.Add(_CtrlHost);
            // The control is registered under its invoke ID, and PrepareToRelease later uses that
            // same ID to unregister it.
            _DtmBO.RegisterActiveX(_InvokeID, this);

        }



        /// <summary>
        /// Passes the function-call XML to the back end and deserializes the definition it returns.
        /// It returns null when there is no back end, when the reply is null or empty, or when the
        /// reply does not deserialize to an ActiveXViewDefinition.
        /// </summary>
        private ActiveXViewDefinition GetActiveXViewInformation( string functionXML )
        {
            ActiveXViewDefinition info = null;

            if( _DtmBO == null )
            {
                return info;
            }

            string activeXViewDefinition = _DtmBO.GetDTMData( "ActiveXViewDefinition", functionXML );

            if( string.IsNullOrEmpty( activeXViewDefinition ) )
            {
                _Log.Error( "DTM2000ActiveXControl :: GetActiveXViewInformation : Failed to get ActiveXViewDefinition", LogType.FILE );
                return info;
            }

            object obj = SOLRELIO.Util.Serializer<ActiveXViewDefinition>.Deserialize( activeXViewDefinition );
            if( obj is ActiveXViewDefinition )
            {
                info = obj as ActiveXViewDefinition;
            }
            else
            {
                _Log.Error( "DTM2000ActiveXControl :: GetActiveXViewInformation : Failed to deserialize ActiveXViewDefinition data", LogType.FILE );
            }

            return info;
        }


        protected override SOLRELIO.Core.AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new SOLRELIO.Core.AssemblyPackageInformation( "Device2000Package", "1.0.1", "5e5db293d40fc81e", _AbsolutePath );
        }


        /// <summary>
        /// Returns false without releasing anything when the frame container is missing or does not
        /// implement IDtmEvents, or when base.PrepareToRelease fails. Otherwise it ends auditing,
        /// unregisters the control, asks for a save unless the user is an Observer, and then tells
        /// the frame the application has closed.
        /// </summary>
        public override bool PrepareToRelease()
        {
            bool status = false;

            if( _FdtContainer == null )
            {
                _Log.Error( string.Format( "DTM2000ActiveXControl :: PrepareToRelease : Frame Container pointer is null. Unable to release the active X Control {0}", _InvokeID ), LogType.FILE );
                return status;
            }

            IDtmEvents dtmEvents = _FdtContainer as IDtmEvents;
                        
            if( dtmEvents == null )
            {
                _Log.Error( string.Format( "DTM2000ActiveXControl :: PrepareToRelease : dtmEvents pointer is null. Unable to release the active X Control {0}", _InvokeID ), LogType.FILE );
                return status;
            }

            status = base.PrepareToRelease();
            if( !status )
            {
                return status;
            }

            if( _DtmBO != null )
            {
                _DtmBO.EndAuditSequence();
                _DtmBO.UnRegisterActiveX( _InvokeID );

                // Observers get no save request. This includes users whose level could not be
                // parsed in InitializeParameterizeView, since they fall back to Observer.
                if( _UserLevel != FDTUserLevel.Observer )
                {
                    SaveRequest();
                }
            }
            // Inform the container the the active x is prepare for release.                     
            dtmEvents.OnApplicationClosed( _InvokeID );
            return status;
        }


        /// <summary>
        /// The about view gets the back-end object and the invoke ID, and is initialized with an
        /// empty string, so it uses no menu.
        /// </summary>
        protected override bool InitializeAboutView()
        {
            bool status = true;
            _View = new AboutView( _DtmBO, _InvokeID, _Log );            

            status = _View.Initialize( string.Empty );
            return status;
        }


        /// <summary>
        /// Only asks the frame to close this control. If the container is missing, lacks
        /// IFdtActiveX or rejects the request, the failure is logged and the control stays open.
        /// </summary>
        protected override void OnClose()
        {
            if( _FdtContainer == null )
            {
                _Log.Error( "DTM2000ActiveXControl :: OnClose : _FdtContainer object is null and not able to close the Active X Control", LogType.FILE );
                return;
            }

            IFdtActiveX fdtActiveX = _FdtContainer as IFdtActiveX;

            if( fdtActiveX == null )
            {
                _Log.Error( "DTM2000ActiveXControl :: OnClose : fdtActiveX object is null and not able to close the Active X Control", LogType.FILE );
                return;
            }

            // Inform the container that the Active X Control wants to close
            if( !fdtActiveX.CloseActiveXControlRequest( _InvokeID ) )
            {
                _Log.Error( string.Format( "DTM2000ActiveXControl :: OnClose : Frame Container rejecting CloseActiveXControlRequest for the invoke ID: {0}", _InvokeID ), LogType.FILE );
                return;
            }
        }


        /// <summary>
        /// The user level has to be set before the device is built, because it is copied onto the
        /// device. For example, a UserLevel value of "abc" fails to parse, so the level becomes
        /// Observer.
        /// </summary>
        protected override bool InitializeParameterizeView()
        {
            bool status = false;

            string userLevel = _DtmBO.GetDTMData( "UserLevel", "" );

            int level = 0;
            if( Int32.TryParse( userLevel, out level ) )
            {
                _UserLevel = ( FDTUserLevel )level;
            }
            else
            {
                _UserLevel = FDTUserLevel.Observer;
                _Log.Error( "DTM2000ActiveXControl :: InitializeParameterizeView : Failed to get the user level. Active user level is set to observer", LogType.FILE );
            }

            status = IntializeDevice();
            if( !status )
            {
                _Log.Error( "DTM2000ActiveXControl :: InitializeParameterizeView : Failed to initalized the device.", LogType.FILE );
                return status;
            }

            // Set device user level in device object
            _Device.UserLevel = ( int )_UserLevel;

            // The parameter view is built on the initialized device, and its menu comes from the
            // view definition.
            _View = new ParameterizeView( _Device, _Log );

            status = _View.Initialize( _ActiveXInformation.Menu );

            if( !status )
            {
                _Log.Error( "DTM2000ActiveXControl :: InitializeParameterizeView : Failed to initalized the menu in the view.", LogType.FILE );               
            }

            return status;
        }


        protected override bool IntializeDevice()
        {
            // BuildDevice must produce a DTM2000UIDevice, because the cast that follows is used
            // directly. That device is given the back end and the operation mode before its own
            // Initialize runs.
            bool status = BuildDevice();

            if( !status )
            {
                return status;
            }

            ( _Device as DTM2000UIDevice ).DtmBO = _DtmBO;

            _Device.OperationMode = _OperationMode;

            status = _Device.Initialize();

            if( !status )
            {
                _Log.Error( "DTM2000ActiveXControl :: IntializeDevice : Failed to initialize the _Device", LogType.FILE );
            }

            return status;
        }


        /// <summary>
        /// Asks the frame to save the data stored under this control's system tag, and returns
        /// whether the frame accepted.
        /// </summary>
        protected override bool SaveRequest()
        {
            bool status = false;

            if( _FdtContainer == null )
            {
                _Log.Error( "DTM2000ActiveXControl :: SaveRequest : _FDTContainer is null", LogType.FILE );
                return status;
            }

            status = _FdtContainer.SaveRequest( _SystemTag );
            if( !status )
            {
                _Log.Error( "DTM2000ActiveXControl :: SaveRequest : Frame container rejected the save request.", LogType.FILE );
            }

            return status;
        }


        /// <summary>
        /// The base class is disposed first. After that the container is disposed and the view,
        /// back end and logger references are cleared, so later calls take their null paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if(disposing)
            {
                if( _SOLRELIOContainer != null )
                {
                    _SOLRELIOContainer.Dispose();
                }
                _View = null;
                _DtmBO = null;
                _Log = null;
            }
        }


        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.Name = "DTM2000ActiveXControl";
            this.Width = 750;
            this.Height = 600;

            this.ResumeLayout(false);
        }


        /// <summary>
        /// Both interfaces declare NotifyDTMBOEvent, and both explicit implementations pass the
        /// event to the same base method, so the result is the same whichever interface is used.
        /// </summary>
        void IDTM2000ActiveControl.NotifyDTMBOEvent( string eventName, string eventParameter )
        {
            base.NotifyDTMBOEvent(eventName, eventParameter);
        }


        void IDeviceDTMActiveXControl.NotifyDTMBOEvent( string eventName, string eventParameter )
        {
            base.NotifyDTMBOEvent(eventName, eventParameter);
        }
    }
}
