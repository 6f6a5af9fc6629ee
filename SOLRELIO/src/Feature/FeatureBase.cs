/*
 * Base for features that hold a name, a logger and a device, are read through the abstract Read,
 * and report initialization by raising OnFeatureRead. Subclasses call OnFeatureInitialized once
 * they are ready; disposal only drops the device reference.
 */
using  System;

using SOLRELIO.Device;
using SOLRELIO.Delegates;
using Diagnostics = System.Diagnostics;
using SOLRELIO.Util;




namespace SOLRELIO.Feature
{
    public abstract class FeatureBase : IFeature
    {
        protected string _Name = string.Empty;
        protected ILogger _Log = null;
        protected IDeviceBase _Device = null;
        protected bool _IsInitialized;

        /// <summary>
        /// Backing delegate for the explicitly implemented event; it stays null until a handler is
        /// added, which is why OnFeatureInitialized checks it first.
        /// </summary>
        private FeatureReadDelegate _OnFeatureRead = null;
        public event FeatureReadDelegate OnFeatureRead
        {
            add
            {
                _OnFeatureRead += value;
            }
            remove
            {
                _OnFeatureRead -= value;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _IsInitialized; ;
            }
            set
            {
                _IsInitialized = value;
            }
        }

        public FeatureBase(string name, IDeviceBase device, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _Device = device;
        }

        public abstract void Read();

        protected void OnFeatureInitialized(string featureName)
        {
            OnFeatureInitialized(new FeatureChangedEventArgs(featureName));
        }
        /// <summary>
        /// Raises OnFeatureRead with this feature as sender; when there are no subscribers, nothing
        /// happens.
        /// </summary>
        protected void OnFeatureInitialized(FeatureChangedEventArgs args)
        {
            if (_OnFeatureRead != null)
            {
                _OnFeatureRead(this, args);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the device reference is cleared; the logger and any event handlers stay attached.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_Device != null)
                {
                    _Device = null;
                }

            }
        }
        #endregion
        public abstract bool IsFeatureEnabled(string name);
    }
}
