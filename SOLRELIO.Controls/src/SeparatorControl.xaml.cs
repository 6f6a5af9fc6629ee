using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for SeparatorControl.xaml
    /// </summary>
    public partial class SeparatorControl : DataControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorControl"/> class.
        /// </summary>
        public SeparatorControl()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// Initializes this instance. Establishes the intial conditions prior to updates and displaying
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.DataContext = this;
        }

        

    }
}
