/*
 * Holds one cached parameter value together with an expiry timer. Update stores a value and
 * restarts the timer from the definition's Expiry, IsExpired reports the timer's state, and
 * InValidate stops the timer. Name and the expiry interval both come from the VariableDefinition
 * given at construction.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Cache;

namespace SOLRELIO.Cache
{
    public class CachedParameter : ICachedParameter
    {
        VariableDefinition _Definition = null;
        HiPerfTimer _Timer;
        object _Value = null;

        public CachedParameter(VariableDefinition definition)
        {
            _Definition = definition;
            _Timer = new HiPerfTimer();
        }

        public string Name
        {
            get
            {
                if (_Definition != null)
                {
                    return _Definition.Name;
                }
                return string.Empty;
            }
        }

        public bool IsExpired
        {
            get { return _Timer.IsExpired; }
        }

        public object Value
        {
            get { return _Value; }
        }

        public void InValidate()
        {
            _Timer.Stop();
        }

        public void Update(object value)
        {
            // Expiry is multiplied by 1000 before the timer starts, so Expiry 5 gives 5000. Update
            // needs a non-null definition, unlike Name, which falls back to an empty string.
            int interval = _Definition.Expiry * 1000;
            _Timer.Start(interval);
            _Value = value;
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                _Definition = null;
                _Timer.Stop();
                _Timer = null;
            }
        }
        #endregion
    }
}
