using System;
using System.Windows.Controls;
using SOLRELIO.Cache;
using SOLRELIO.Common;
using SOLRELIO.Delegates;

namespace SOLRELIO.UI
{
    /// <summary>
    /// This interface is implemented by Widget class in UIFramework.
    /// </summary>
    public interface IWidget : IControl, IDisposable
    {
        void SetHeaderLabel(string str);
        event WidgetHotStateChangeDelegate WidgetHotStateChanged;       

        /// <summary>
        /// Justifies close widget condition
        /// </summary>
        bool EnableCloseWidget
        {
            get;
            set;
        }      

        /// <summary>
        /// This property provides IsDirty Flag
        /// indicates if the current widget ontains any items are changed.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// This method cancels changes in data item.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// This method informs the widget is Active.
        /// </summary>
        void ActivateWidget();

        /// <summary>
        /// This method informs the widget is DeActive.
        /// </summary>
        void DeactivateWidget();

        /// <summary>
        /// This method specifies name of a widget.
        /// </summary>
        string WidgetName { get; set; }

        /// <summary>
        /// Clears all items from HotItems.
        /// </summary>
        void ClearHotItems();

        /// <summary>
        /// To check if any widget within the window is dirty and enable close button 
        /// accordingly.
        /// </summary>
        /// <param name="state"></param>
        void SetEnableState(bool state);

      
        /// <summary>
        /// widget interface event
        /// </summary>
        event SelectionChangedEventHandler SelectionChanged;
      

        /// <summary>
        /// This method removes widget from Widget collection
        /// </summary>
        /// <param name="widgetName"></param>
        void Remove(string widgetName);

        /// <summary>
        /// Removes all widgets from the widget collection.
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// A read-only property for the collection of UIWidgets
        /// </summary>
        UIWidgetCollection Widgets { get; }

        string Name { get; set; }       
    }
}
