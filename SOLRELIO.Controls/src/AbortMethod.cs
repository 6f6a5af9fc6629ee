/*
 * Runs a named, parameterless method on an object through reflection and reports when the
 * asynchronous operation it starts has finished. The runtime type of the passed object is searched
 * for the public method. A failed lookup is logged and the method returns. When the invoked method
 * returns an IAsyncResult, the calling thread blocks on its wait handle, and the callback then
 * receives true. Disposal does nothing beyond a virtual hook for subclasses.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Reflection;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This control invokes Abort Method request
    /// </summary>
    public class AbortMethod : IDisposable
    {
        #region Data Members

        protected IWidgetController         _Controller;
        protected ILogger                   _Log;

        #endregion

        #region Methods & Functions

        /// <summary>
        ///  Constructor to intailize the properties
        /// </summary>
        /// <param name="controller">Method Controller</param>
        /// <param name="log">Logger</param>
        public AbortMethod(IWidgetController controller, ILogger log)
        {
            _Controller = controller;
            _Log = log;
        }

        /// <summary>
        /// Execute the abort method  
        /// </summary>
        /// <param name="method">passthrough method object</param>
        /// <param name="methodName">method name</param>
        /// <param name="resultCallback">AbortMethod CallBack</param>
        public void ExecuteAbortMethod(object method, string methodName,AbortMethodCallback resultCallback)
        {
            // The runtime type is used, so the method is looked up on the concrete class the
            // caller passes in; a null object throws here.
            Type type = method.GetType();

            if (type == null)
            {
                _Log.Error(string.Format("AbortMethod::ExecuteAbortMethod:Failed to execute {0} method, unable to get the methodType", methodName));
                return;
            }

            // GetMethod(string) only finds public methods, and it throws AmbiguousMatchException
            // if the name is overloaded.
            MethodInfo onMethodAbortMethodInfo = type.GetMethod(methodName);
 
            if (onMethodAbortMethodInfo == null)
            {
                _Log.Error(string.Format("AbortMethod::ExecuteAbortMethod:Failed to execute {0} method, unable to retrieve from DTM BL", methodName));
                return;
            }
            
            // The method is invoked with no arguments, so the target must take none. Any return
            // value that is not an IAsyncResult, including void, becomes null, and the callback is
            // then never called.
            IAsyncResult result = onMethodAbortMethodInfo.Invoke(method, null) as IAsyncResult;
            
            if (result != null && result.AsyncWaitHandle != null)
            {
                // This blocks the calling thread until the asynchronous operation signals its
                // handle.
                result.AsyncWaitHandle.WaitOne();

                if (result.IsCompleted)
                {
                    // Only true is ever reported; every failure path returns without invoking the
                    // callback.
                    resultCallback(true);
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) is empty here, so this only matters for subclasses that override it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
           
        }

        #endregion
        
    }
}
