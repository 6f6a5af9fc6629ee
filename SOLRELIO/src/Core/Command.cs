/*
 * Abstract base for commands, plus two dictionary types used with them. A Command owns a request
 * collection and a response collection, both created in its constructor. Disposing it clears both
 * collections and sets them to null, so Requests and Responses return null afterwards. Subclasses
 * supply Initialize. CommandDictionary and ParameterCollection are plain dictionaries whose
 * Dispose only clears their entries.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    public abstract class Command : ICommand
    {
        protected ILogger _Log;

        protected RequestParameterCollection _Requests;
        protected ResponseParameterCollection _Responses;

        private string _Name = string.Empty;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public RequestParameterCollection Requests
        {
            get { return _Requests; }
            set { _Requests = value; }
        }
        public ResponseParameterCollection Responses
        {
            get { return _Responses; }
            set { _Responses = value; }
        }

        public Command(ILogger logger)
        {
            _Log = logger;

            _Requests = new RequestParameterCollection();
            _Responses = new ResponseParameterCollection();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Public and virtual so subclasses can release their own state; the null checks make a
        /// second call do nothing.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_Requests != null)
                {
                    _Requests.Clear();
                    _Requests = null;
                }

                if (_Responses != null)
                {
                    _Responses.Clear();
                    _Responses = null;
                }
            }
        }
        #endregion

        public abstract bool Initialize();
    }

    /// <summary>
    /// Maps a string key to a list of parameters; Dispose removes the entries but does not clear
    /// the lists themselves.
    /// </summary>
    public class CommandDictionary : Dictionary<String, List<IParameter>>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }
        }

        #endregion

    }

    /// <summary>
    /// Keyed by the parameter object with one string per parameter, so keys use the parameter's own
    /// equality; Dispose only removes entries.
    /// </summary>
    public class ParameterCollection : Dictionary<IParameter, String>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }
        }

        #endregion
    }
}
