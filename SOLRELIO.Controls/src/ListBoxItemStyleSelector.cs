/*
 * Chooses the container style for each ListBox item. When a data item is set and is not hot, it
 * returns the list's "DefaultItemStyle" resource; otherwise it returns "ComboBoxItemStyle". The
 * list must be set before WPF calls SelectStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.Controls
{
    public class ListBoxItemStyleSelector : StyleSelector
    {
        public Style DefaultStyle { get; set; }

        private Style CurrentDeviceItemStyle { get; set; }

        public EnumDataItem DataItem { get; set; }
        public ListBox list { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Items of a data item that is not hot get the default style
            if (DataItem != null && DataItem.IsHot == false)
            {
                DefaultStyle = list.FindResource("DefaultItemStyle") as Style;
                return DefaultStyle;
            }

            // A null DataItem also reaches this branch; a missing resource key makes FindResource
            // throw.
            CurrentDeviceItemStyle = list.FindResource("ComboBoxItemStyle") as Style;
            return CurrentDeviceItemStyle;
        }
    }
}
