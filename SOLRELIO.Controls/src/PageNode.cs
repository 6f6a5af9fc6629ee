/*
 * Pairs a method page with its view element and its page and layout definitions, so they can be
 * kept and released together. Any view assigned is made non-focusable. Disposing the node disposes
 * the page and clears it, disposes the view only if it implements IControl, and clears the layout
 * definition.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Input;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This page node class manages the page and page view objects
    /// </summary>
    public class PageNode : IDisposable
    {
        private IMethodPage _Page = null;
        private UIElement _View = null;

        public IMethodPage Page
        {
            get { return _Page; }
            set { _Page = value; }
        }

        public UIElement View
        {
            get { return _View; }
            set
            {
                // A null value is stored as is; only non-null views have Focusable changed.
                _View = value;
                if (_View != null)
                {
                    //In 4000 environment, page views shouldn't be focused or navigated with Tab/Shift Key
                    _View.Focusable = false;
                }
            }
        }
        
        public MethodPageDefinition PageDefinition
        {
            get;
            set;
        }

        public MethodPageLayoutDefinition PageLayoutDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// Cleanup resources used in PageNode
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // The page is cleared after disposal, so a later Dispose call skips it.
                if (_Page != null)
                {
                    _Page.Dispose();
                    _Page = null;
                }

                if (_View != null)
                {
                    // Views that do not implement IControl are left undisposed. The _View field
                    // keeps its reference in both cases.
                    var control = _View as IControl;
                    if (control != null)
                    {
                        control.Dispose();
                        control = null;
                    }
                }

                if (this.PageLayoutDefinition != null)
                {
                    // Only the layout definition is cleared here; PageDefinition keeps its value.
                    this.PageLayoutDefinition = null;
                }
            }
        }
    }
}
