using System;
using SOLRELIO.Common;

namespace DPI.DTM
{
    /// <summary>
    /// What a user interface function opens: the operation mode, the application ("About" opens
    /// the about view, any other the parameter view) and the menu group of the parameter view.
    /// Crosses to the control as XML (Serializer).
    /// </summary>
    [Serializable]
    public class ActiveXViewDefinition
    {
        public OperationMode Mode { get; set; }

        public string ApplicationID { get; set; }

        public string Menu { get; set; }
    }
}
