using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Util;
namespace SOLRELIO.Controls
{
	/// <summary>
	/// Interaction logic for SpaceControl.xaml
	/// </summary>
	public partial class SpaceControl : DataControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SpaceControl" /> class.
		/// </summary>
		public SpaceControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Initializes this instance. Establishes the intial conditions prior to updates and displaying
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			if (Definition == null)
			{
				_Log.Error(string.Format("SpaceControl:: Initialize : Failed to initialize for Definition {0}. Definition is Null", Definition), LogType.ErrorLog);
				return;
			}

			SpaceControlDefinition spaceControlDefinition = Definition as SpaceControlDefinition;
			if (spaceControlDefinition == null)
			{
				_Log.Error(string.Format("SpaceControl:: Initialize : Failed to typecast Control definition {0} to Space Control definition. Space Control Definition is Null", Definition), LogType.ErrorLog);
				return;
			}
			Space.Height = spaceControlDefinition.Height > 0 ? spaceControlDefinition.Height : Space.Height;
			Space.Width = spaceControlDefinition.Width > 0 ? spaceControlDefinition.Width: Space.Width;
					}
	}
}
