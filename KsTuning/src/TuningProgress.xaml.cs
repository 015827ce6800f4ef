/*
 * Progress window whose custom title bar is highlighted while the window is dragged. Its abort
 * button only shows the aborting text and disables itself.
 */
using System.Windows;
using System.Windows.Input;

namespace KsTuning
{
    public partial class TuningProgress : Window
    {
        public TuningProgress()
        {
            InitializeComponent();
        }

        private void TitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is pressed, so other buttons return
            // before anything changes.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            this.TitleRectangle.Style = this.FindResource("ProgressTitleRectangleSelected") as Style;
            this.ProgressTitleLabel.Style = this.FindResource("ProgressTitleLabelSelected") as Style;
            this.InvalidateVisual();

            // DragMove returns only once the button is released, so the normal styles below are
            // restored after the drag ends.
            this.DragMove();

            this.TitleRectangle.Style = this.FindResource("ProgressTitleRectangle") as Style;
            this.ProgressTitleLabel.Style = this.FindResource("ProgressTitleLabel") as Style;
            this.InvalidateVisual();
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            this.Message.Content = KsLanguage.LAN.ABORTING;
            // Disabled so a second click cannot happen; this handler signals nothing beyond the
            // message.
            this.btnAbort.IsEnabled = false;
        }
    }
}
