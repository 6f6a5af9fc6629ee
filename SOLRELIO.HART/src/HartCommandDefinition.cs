#region Using Directives

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using System.Collections.Generic;

#endregion

namespace SOLRELIO.HART
{
    /// <summary>
    /// Command Definition class to retain command tag, it's bytecode, parameters it supports to read/write etc.,
    /// </summary>
    public class HartCommandDefinition : CommandDefinition
    {
        /// <summary>
        /// Command number to set and verify
        /// </summary>
        private string _Number;

        [ConfigXMLField("number")]
        public string Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        /// <summary>
        /// Command status
        /// </summary>
        private Dictionary<int, ErrorDefinition> _CommandStatus = new Dictionary<int, ErrorDefinition>();

        public Dictionary<int, ErrorDefinition> CommandStatus
        {
            get
            {
                return _CommandStatus;
            }
            set
            {
                _CommandStatus = value;
            }
        }

        /// <summary>
        /// Dispose the Managed and Unmanaged resources used
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_CommandStatus != null)
                {
                    _CommandStatus.Clear();
                    _CommandStatus = null;
                }
            }
            base.Dispose(disposable);
        }

    }
}
