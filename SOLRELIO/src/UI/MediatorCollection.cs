using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A keyed collection for the widget mediators
    /// </summary>
    public class MediatorCollection : KeyedCollection<string, IWidgetMediator>, IDisposable
    {
        /// <summary>
        /// Get Key for the Item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(IWidgetMediator item)
        {
            return item.Name;
        }

        /// <summary>
        /// Dispose all the mediators
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the mediators
        /// </summary>
        /// <param name="disposable"></param>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                foreach (IWidgetMediator Mediator in this)
                {
                    if (Mediator == null) continue;
                    Mediator.Dispose();
                }
                this.Clear();
            }
        }
    }
}
