using System;
using System.Collections.Generic;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A IWidget Collection class to store the loaded widgets.
    /// </summary>
    public class UIWidgetCollection : List<IWidget>, IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Clean up funcitonality.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose on the objects when the class contains unmanaged object and large managaed object 
        /// </summary>
        /// <param name="disposable">True or False</param>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                IEnumerator<IWidget> widgetEnumerator = this.GetEnumerator();
                while (widgetEnumerator.MoveNext())
                {
                    IWidget widget = widgetEnumerator.Current;
                    if (widget != null)
                    {
                        widget.DeactivateWidget();
                        widget.Close();
                        widget.Dispose();
                        widget = null;
                    }
                }
                this.Clear();
            }
        }
        #endregion
    }
}
