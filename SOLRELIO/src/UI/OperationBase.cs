using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Base class for building Operation objects.
    /// </summary>
    public abstract class OperationBase : IOperation, IDisposable
    {
        #region Protected Members

        /// <summary>
        /// Device objects.
        /// </summary>
        protected IClientDevice _Device = null;
        /// <summary>
        /// Widget controller. Designer can override this and cast to right type if required.
        /// </summary>
        protected IWidgetController _WidgetController = null;

        /// <summary>
        /// Logger object
        /// </summary>
        protected ILogger _Log = null;

        #endregion Protected Members

        #region Getter Setters

        /// <summary>
        /// Reference the operation by name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        #endregion Getter Setters

        #region Private Members

        private string _Name = string.Empty;

        #endregion Private Members

        #region Constructors & Destructor.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="definition">Operation definition.</param>
        /// <param name="widgetController">Widget controller object.</param>
        /// <param name="logger">Logger object.</param>
        public OperationBase(Common.OperationDefinition definition, IWidgetController widgetController, ILogger logger)
        {
            _Name = definition.Name;
            _Log = logger;
            _WidgetController = widgetController;

            if (_WidgetController != null)
            {
                _Device = _WidgetController.Device;
            }
            else
            {
                _Log.Error("OperationBase :: OperationBase : WidgetController is Null", LogType.Application);
            }
        }

        #endregion Constructors & Destructor.

        #region IOperation Interface

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <returns>true on success, else false.</returns>
        public abstract bool Execute();

        #endregion IOperation Interface

        #region IDisposable

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        /// <param name="disposable">true to release managed resources.</param>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                _Device = null;
                _WidgetController = null;
            }
        }

        #endregion
    }
}
