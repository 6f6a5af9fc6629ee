/*
 * Hosts a WPF about view or parameter view inside an ActiveX control that the frame opens for a
 * device DTM. Init stores the DTM, the frame container and a logger, then queues InvokeActiveX on
 * the panel's message loop. InvokeActiveX reads the view definition, the software revision and,
 * for the parameter view, the user level. It then builds the device and view, starts an audit
 * sequence and registers the control under its invoke ID. PrepareToRelease reverses this: it ends
 * the audit sequence, unregisters, asks the frame to save unless the user is an observer, and
 * reports the close.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.UI;
using DPI.DTM;
using Jigfdt.Fdt100;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace DTM4000
{
    /// <summary>
    /// COM clients find and create this control by the GUID and ProgId; ClassInterfaceType.None
    /// exposes it only through the interfaces it implements.
    /// </summary>
    [Guid("73B8AA61-4F9A-4491-9E6C-91AFA4F5E116")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ZENDAZO.DTM4000.UI.V1")]
    [ComVisible(true)]
    public class DTM4000ActiveXControl : ActivexBase, IDTM4000ActiveXControl, IDeviceDTMActiveXControl
    {
        #region Variables

        // FDT container
        private IFdtContainer _FdtContainer;
        // UserLevel
        private FDTUserLevel _UserLevel;
        //DeviceDTm
        private I4000DeviceDTM _DtmBO;

        /// <summary>
        /// Set in InvokeActiveX from GetActiveXViewInformation; its Mode becomes the operation
        /// mode, and InitializeParameterizeView reads its Menu.
        /// </summary>
        private ActiveXViewDefinition _ActiveXInformation;

        #endregion

        #region Constructor's

        /// <summary>
        /// Initializes a new instance of the DTM4000ActiveXControl class.
        /// </summary>
        public DTM4000ActiveXControl()
        {
            InitializeComponent();
            _AbsolutePath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            if (_AbsolutePath.Contains("file:\\"))
            {
                _AbsolutePath = _AbsolutePath.Replace("file:\\", string.Empty);
            }
        }

        #endregion

        #region IDTMActiveXControl Interface
        /// <summary>
        /// Method to initialize the device DTM Active X Control.
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="functionCall"></param>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            bool retVal = false;

            // Only an I4000DeviceDTM can drive this control; a null or other DTM makes Init return
            // false with no field set, so InvokeActiveX is never queued.
            if (dtm == null || (!(dtm is I4000DeviceDTM)))
            {
                return retVal;
            }

            _InvokeID = invokeId;
            _DtmBO = dtm as I4000DeviceDTM;

            // From here on, every logger call, including the container's, is written through the
            // DTM's Log method.
            _Log = new DTM4000Logger(_DtmBO);

            // The container already holds itself and the DTM before InvokeActiveX builds the
            // device and views.
            _SOLRELIOContainer = new SOLRELIOContainer(_Log);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<IDPIContainer>(_SOLRELIOContainer);
            _SOLRELIOContainer.RegisterInstanceWithLifetimeManager<I4000DeviceDTM>(_DtmBO);
            _FdtContainer = _DtmBO.GetFrameContainer();
            _SystemTag = _DtmBO.GetDTMData("SystemTag", "");
            _FunctionCall = functionCall;
            _DtmName = _DtmBO.GetDTMData("DtmName", "");

            // Needed, because invokeID was not available at construction time
            this.panelContainer.BeginInvoke(new InvokeDelegate(InvokeActiveX));

            // True only means the DTM was accepted; failures while building the view happen after
            // this returns and show up only in the log.
            return true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs on the control's UI thread after Init has returned. The order matters: the view
        /// definition supplies the operation mode and menu that the device and parameter view need,
        /// and the revision is stored before either view exists. Any failure is logged and leaves
        /// the panel empty and the control unregistered.
        /// </summary>
        private void InvokeActiveX()
        {
            if(_DtmBO == null)
            {
                return;
            }

            _ActiveXInformation = GetActiveXViewInformation(_FunctionCall);

            if (_ActiveXInformation == null)
            {
                _Log.Error("DTM4000ActiveXControl :: InvokeActiveX : Failed to launch the user interface as the ActiveX information object is null.");
                return;
            }

            _OperationMode = _ActiveXInformation.Mode;
            bool retVal = false;

            ReadSoftwareRevision();

            // Only an ApplicationID of exactly "About" (case-sensitive) selects the about view;
            // every other value, null included, opens the parameter view.
            if (_ActiveXInformation.ApplicationID == "About")
            {
                retVal = InitializeAboutView();
            }
            else
            {
                retVal = InitializeParameterizeView();
            }

            if(!retVal)
            {
                _Log.Error("DTM4000ActiveXControl :: InvokeActiveX : Failed to launch the user interface. IView object is failed to initialize.");
                return;
            }

            if(!_DtmBO.StartAuditSequence())
            {
                _Log.Error("DTM4000ActiveXControl :: InvokeActiveX : StarteAuditSequence is failed.");
            }

            // Wrapping the WPF view in an element host docked to fill the panel is how WPF content
            // appears inside this Windows Forms control.
            _CtrlHost = new SOLRELIOElementHost()
            {
                Child = _View as FrameworkElement,
                Dock = DockStyle.Fill
            };
            panelContainer.Controls.Add(this._CtrlHost);
            // Registration comes last, once the view is in the panel; PrepareToRelease unregisters
            // with the same invoke ID.
            _DtmBO.RegisterActiveX(_InvokeID, this);
        }

        /// <summary>
        /// Reads the single item SoftwareRevision in online mode through the DTM's string-based
        /// Read and parses the first result into DTM4000DeviceFinder._SoftwareRevision. A value
        /// that is not a whole number, such as "2.1", stores 0, and a null value leaves the stored
        /// revision as it was. Returns the DTM's status, or Bad when serialization or
        /// deserialization of the results fails; diagnostic infos are only checked and logged.
        /// </summary>
        private StatusCode ReadSoftwareRevision()
        {
            StatusCode retVal = StatusCode.Bad;
            ItemValueResultCollection readResults = null;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("SoftwareRevision"));

            string strItems = Serializer<ItemCollection>.Serialize(itemsToRead);
            string strOperationContext = Serializer<OperationContext>.Serialize(new OperationContext()
            {
                OperationMode = OperationMode.Online
            });

            if (string.IsNullOrEmpty(strItems) || string.IsNullOrEmpty(strOperationContext) || _DtmBO == null)
            {
                _Log.Error("DTM4000ActiveXControl :: ReadSoftwareRevision : Serialization Failed, DtmBO or dataList and operationContext pointers are NULL, Returning Bad StatusCode");
                return retVal;
            }

            string strReadResults = string.Empty;
            string strDiagnosticInfos = string.Empty;
            retVal = (StatusCode)_DtmBO.Read(strOperationContext, strItems, out strReadResults, out strDiagnosticInfos);
            object propertyValue = Serializer<ItemValueResultCollection>.Deserialize(strReadResults);

            if (propertyValue is ItemValueResultCollection)
            {
                readResults = propertyValue as ItemValueResultCollection;
            }
            else
            {
                _Log.Error("DTM4000ActiveXControl :: ReadSoftwareRevision : Failed to Deserialize the replyData, Values attribute Contains NULL data");
                readResults = null;
                return StatusCode.Bad;
            }

            // updating the software revision
            if (readResults[0].Value != null)
            {
                int softwareRevision = 0;
                if (int.TryParse(readResults[0].Value.ToString(), out softwareRevision))
                    DTM4000DeviceFinder._SoftwareRevision = softwareRevision;
            }

            propertyValue = Serializer<DiagnosticInfoCollection>.Deserialize(strDiagnosticInfos);

            if (!(propertyValue is DiagnosticInfoCollection))
            {
                _Log.Error("DTM4000ActiveXControl :: ReadSoftwareRevision : Failed to Deserialize the replyData, diagnosticInfo attribute Contains NULL data");
            }
            return retVal;
        }

        /// <summary>
        /// Method to get the active X view information.
        /// </summary>
        private ActiveXViewDefinition GetActiveXViewInformation(string functionXML)
        {
            ActiveXViewDefinition retVal = null;

            if ( _DtmBO == null)
            {
                return retVal;
            }

            string tmpActionXViewDef = _DtmBO.GetDTMData("ActiveXViewDefinition", functionXML);

            if (string.IsNullOrEmpty(tmpActionXViewDef))
            {
                _Log.Error("DTM4000ActiveXControl :: GetActiveXViewInformation : Failed to get ActiveXViewDefinition");
                return retVal;
            }

            Object asxInfo = Serializer<ActiveXViewDefinition>.Deserialize(tmpActionXViewDef);

            if( asxInfo is ActiveXViewDefinition)
            {
                retVal = asxInfo as ActiveXViewDefinition;
            }
            else
            {
                _Log.Error("DTM4000ActiveXControl :: GetActiveXViewInformation : Failed to deserialize ActiveXViewDefinition data");
            }

            return retVal;
        }

        /// <summary>
        /// Method to get the assembly information of the package.
        /// </summary>
        /// <returns></returns>
        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Reports the package name, version and token string together with the assembly folder
            // worked out in the constructor.
            return new AssemblyPackageInformation(
                "Device4000Package",
                "1.0.2",
                "1c16dc678a8257c3",
                _AbsolutePath);
        }

        /// <summary>
        /// Method invoked when close button is selected. Method takes care of all clean up to release the control.
        /// </summary>
        /// <returns></returns>
        public override bool PrepareToRelease()
        {
            // Both frame interfaces are checked before base.PrepareToRelease, so a missing
            // container or IDtmEvents returns false with nothing released.
            bool retVal = false;

            if (_FdtContainer == null)
            {
                _Log.Error(string.Format("DTM4000ActiveXControl :: PrepareToRelease : Frame Container pointer is null. Unable to release the active X Control {0}", _InvokeID));
                return retVal;
            }

            IDtmEvents dtmEvents = _FdtContainer as IDtmEvents;

            if (dtmEvents == null)
            {
                _Log.Error(string.Format("DTM4000ActiveXControl :: PrepareToRelease : dtmEvents pointer is null. Unable to release the active X Control {0}", _InvokeID));
                return retVal;
            }

            // If the base refuses to release, the audit sequence stays open and the control stays
            // registered.
            retVal = base.PrepareToRelease();

            if(!retVal)
            {
                return retVal;
            }

            if (_DtmBO != null)
            {
                _DtmBO.EndAuditSequence();
                _DtmBO.UnRegisterActiveX(_InvokeID);

                // Only InitializeParameterizeView assigns _UserLevel, so under the about view it
                // holds the enum's default value.
                if (_UserLevel != FDTUserLevel.Observer)
                {
                    SaveRequest();
                }
            }

            // The frame hears of the close only after a successful release; a rejected save
            // request does not stop it.
            dtmEvents.OnApplicationClosed(_InvokeID);
            return retVal;
        }

        /// <summary>
        /// Method to build the about view. 
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeAboutView()
        {
            bool retVal = true;
            _View = new AboutView(_DtmBO, _InvokeID, _Log);
            retVal = _View.Initialize(string.Empty);
            return retVal;
        }

        /// <summary>
        /// Method invoked when DTM Active x is closed. 
        /// </summary>
        protected override void OnClose()
        {
            if (_FdtContainer == null)
            {
                _Log.Error("DTM4000ActiveXControl :: OnClose : _FdtContainer object is null and not able to close the Active X Control");
                return;
            }

            // Closing goes through the frame: the control asks the container to close it by invoke
            // ID, and a rejection is only logged, so the control stays open.
            IFdtActiveX fdtActiveX = _FdtContainer as IFdtActiveX;

            if (fdtActiveX == null)
            {
                _Log.Error("DTM4000ActiveXControl :: OnClose : fdtActiveX object is null and not able to close the Active X Control");
                return;
            }

            if (!fdtActiveX.CloseActiveXControlRequest(_InvokeID))
            {
                _Log.Error(string.Format("DTM4000ActiveXControl :: OnClose : Frame Container rejecting CloseActiveXControlRequest for the invoke ID: {0}", _InvokeID));
                return;
            }
        }

        /// <summary>
        /// Method to build the parameterize view. 
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeParameterizeView()
        {
            bool retVal = false;
            // The DTM gives the user level as text. A numeric value such as "2" is cast straight
            // to FDTUserLevel, while empty or non-numeric text falls back to Observer, the level
            // for which PrepareToRelease sends no save request.
            string userLevel = _DtmBO.GetDTMData("UserLevel", "");
            int tmpUserLevel = 0;

            if (int.TryParse(userLevel, out tmpUserLevel))
            {
                _UserLevel = (FDTUserLevel)tmpUserLevel;
            }
            else
            {
                _UserLevel = FDTUserLevel.Observer;
                _Log.Error("DTM4000ActiveXControl :: InitializeParameterizeView : Failed to get the user level. Active user level is set to observer");
            }

            retVal = IntializeDevice();

            if(!retVal)
            {
                _Log.Error("DTM4000ActiveXControl :: InitializeParameterizeView : Failed to initalized the device.");
                return retVal;
            }

            // The device keeps the level as an int, which DTM4000UIDevice.IsObserver compares with
            // Observer.
            _Device.UserLevel = (int)_UserLevel;
            _View = new ParameterizeView(_Device, _Log);
            retVal = _View.Initialize(_ActiveXInformation.Menu);

            if (!retVal)
            {
                _Log.Error("DTM4000ActiveXControl :: InitializeParameterizeView : Failed to initalized the menu in the view.");
            }

            return retVal;
        }

        /// <summary>
        /// Method to initialize the Base UI Device, parameterize DTM info.
        /// </summary>
        /// <returns></returns>
        protected override bool IntializeDevice()
        {
            bool retVal = BuildDevice();

            if (!retVal)
            {
                return retVal;
            }

            (_Device as DTM4000UIDevice).DtmBO = _DtmBO;
            // DtmBO and OperationMode must be set before Initialize: in online mode,
            // DTM4000UIDevice.Initialize reads the change-counter map from the DTM.
            _Device.OperationMode = this._OperationMode;

            retVal = _Device.Initialize();

            if (!retVal)
            {
                _Log.Error("DTM4000ActiveXControl :: IntializeDevice : Failed to initialize the _Device");
            }

            return retVal;
        }

        /// <summary>
        /// Method to notify the frame to save the user configuration.
        /// </summary>
        /// <returns></returns>
        protected override bool SaveRequest()
        {
            bool retVal = false;

            if (_FdtContainer == null)
            {
                _Log.Error("DTM4000ActiveXControl :: SaveRequest : _FDTContainer is null");
                return retVal;
            }

            // The system tag read in Init tells the frame whose configuration to save; a false
            // from the frame is logged and returned.
            retVal = _FdtContainer.SaveRequest(_SystemTag);

            if (!retVal)
            {
                _Log.Error("DTM4000ActiveXControl :: SaveRequest : Frame container rejected the save request.");
            }

            return retVal;
        }

        /// <summary>
        /// Method to do the clean up.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (_SOLRELIOContainer != null)
                {
                    _SOLRELIOContainer.Dispose();
                }

                _View = null;
                _DtmBO = null;
                _Log = null;
            }
        }

        /// <summary>
        /// Method invoked to initialize the FDT elements.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "DTM4000ActiveXControl";
            this.Width = 750;
            this.Height = 600;
            this.ResumeLayout(false);

        }
        #endregion

        #region IDTM4000ActiveXControl implementation

        /// <summary>
        /// Both interfaces declare NotifyDTMBOEvent, so each gets an explicit implementation that
        /// passes the event name and parameter to the base handler.
        /// </summary>
        void IDTM4000ActiveXControl.NotifyDTMBOEvent(string eventName, string eventParameter)
        {
            base.NotifyDTMBOEvent(eventName, eventParameter);
        }

        #endregion IDTM4000ActiveXControl implementation

        #region IDeviceDTMActiveXControl
        void IDeviceDTMActiveXControl.NotifyDTMBOEvent(string eventName, string eventParameter)
        {
            base.NotifyDTMBOEvent(eventName, eventParameter);
        }
        #endregion
    }
}
