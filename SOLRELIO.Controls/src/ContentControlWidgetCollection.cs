/*
 * Keyed collection of widgets indexed by each widget's Name. A lookup by name returns the widget,
 * and adding a second widget with the same non-null name throws ArgumentException. Dispose
 * disposes every non-null widget it holds and then empties the collection.
 */
using System;
using SOLRELIO.UI;
using System.Collections.ObjectModel;


namespace SOLRELIO.Controls
{
    public class ContentControlWidgetCollection : KeyedCollection<string, SOLRELIO.UI.IWidget>, IDisposable
    {
        protected override string GetKeyForItem(SOLRELIO.UI.IWidget item)
        {
            return item.Name;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                var enumerator = this.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current != null)
                    {
                        IWidget widget = (IWidget)enumerator.Current;
                        if (widget != null)
                        {
                            ((IDisposable)widget).Dispose();
                            widget = null;
                        }
                    }
                }
                // Cleared after disposing, so the collection keeps no disposed widgets.
                this.Clear();
            }
        }

        #endregion

    }
}
