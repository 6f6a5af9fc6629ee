/*
 * Routed event arguments carrying the SpinDirection of a spin, given when the arguments are
 * created.
 */
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinDirection Direction { get; set; }
        public SpinEventArgs(SpinDirection direction)
            : base()
        {
            this.Direction = direction;
        }
    }
}
