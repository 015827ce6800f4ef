using System.Windows;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.AppCore
{
	/// <summary>
	/// Interaction logic for Connecting.xaml
	/// </summary>
	public partial class Connecting : System.Windows.Window
	{
		public Connecting()
		{
			this.InitializeComponent();
		}

		private void TitleBarMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only drag when user clicked the left mouse button
			if ( e.ChangedButton != MouseButton.Left)
				return;
			
			// Set style to highlight border
			TitleRectangle.Style = this.FindResource("ProgressTitleRectangleSelected") as Style;
			ProgressTitleLabel.Style = this.FindResource("ProgressTitleLabelSelected") as Style;
			this.InvalidateVisual();
			
			// Drag the window
			DragMove();
			
			// Remove highlighted style
			TitleRectangle.Style = this.FindResource("ProgressTitleRectangle") as Style;
			ProgressTitleLabel.Style = this.FindResource("ProgressTitleLabel") as Style;
			this.InvalidateVisual();
		}				
	}
}
