using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;

using SOLRELIO.Util;
namespace SOLRELIO.Core
{
    public class SOLRELIOBase :INotifyPropertyChanged, IDisposable
    {
        protected ILogger _Log;

        /// <summary>
        /// Property Change notification event
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        
        /// <summary>
        /// Public event to register as handlers for property change notification events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        public SOLRELIOBase(ILogger logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Property Change notification handler
        /// </summary>
        /// <param name="propertyName">Name of the property being changed</param>
        protected void OnPropertyChanged(String propertyName)
        {
            if (null != this._PropertyChanged)
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)          //disposing indicate if the method is being invoke from Dispose method
        {
            // Do Nothing -if you implimenting protected Dispose this will call
        }
    }

}
