using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.UI
{
   public class DeviceWidgetCollection : KeyedCollection<string, IWidgetController>, IDisposable
    {
        /// <summary>
        /// Get Key for the Item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(IWidgetController item)
        {
            return item.Name;
        }

        /// <summary>
        /// Dispose all the widget controller
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the widget controller
        /// </summary>
        /// <param name="disposable"></param>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                 foreach (IWidgetController Widget in this)
                {
                    if (Widget == null) continue;
                    Widget.Dispose();
                }
                this.Clear();
            }
        }
    }
}
