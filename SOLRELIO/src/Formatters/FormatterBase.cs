/*
 * Base for value formatters: it keeps the device, formatter definition and logger given at
 * construction, leaves initialization and formatting to subclasses, and lets listeners subscribe
 * to OnInitialized. HexaFormatter's InitializeFormatter, for example, sets the initialized flag
 * and then calls OnFormatterInitialized, which raises the event only when a listener is attached.
 */
using System;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    public abstract class FormatterBase : IFormatter, IDisposable
    {
        #region Protected Data Members

        protected bool _IsInitialized;
        protected ILogger _Log;
        protected Device.IDeviceBase _Device;
        protected SOLRELIO.Common.FormatterDefinition _Definition;
        private SOLRELIO.Delegates.FormatterInitializedDelegate _FormatterInitialized;

        #endregion

        #region Constructors / Destructors

        public FormatterBase(Device.IDeviceBase device, Common.FormatterDefinition definition, ILogger logger)
        {
            _Device = device;
            _Definition = definition;
            _Log = logger;
        }

        #endregion

        #region Public methods

        public bool IsInitialized
        {
            get { return _IsInitialized; }
            set { _IsInitialized = value; }
        }

        public event SOLRELIO.Delegates.FormatterInitializedDelegate OnInitialized
        {
            add { _FormatterInitialized += value; }
            remove { _FormatterInitialized -= value; }
        }

        public abstract void InitializeFormatter();
        public abstract string Format(object value, string formatString);
        
        #endregion

        #region Protected methods

        protected void OnFormatterInitialized()
        {
            if (_FormatterInitialized != null)
            {
                _FormatterInitialized();
            }
        }

        #endregion

        #region IDisposable


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the references to the device, definition and logger; nothing is disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Device = null;
                _Definition = null;
                _Log = null;
            }
        }

        #endregion
    }
}
