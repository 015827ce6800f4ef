/*
 * Code-behind for a progress window that can be dragged by its title bar and shows a highlighted
 * title style while it is being dragged.
 */
using System.Windows;
using System.Windows.Input;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for Connecting.xaml
    /// </summary>
    public partial class Connecting : Window
    {
        public Connecting()
        {
            InitializeComponent();
        }

        #region EventHandlers

        private void TitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            //because titlebar style doesn't working for selected state
            //change manually
            TitleRectangle.Style = FindResource("ProgressTitleRectangleSelected") as Style;
            ProgressTitleLabel.Style = FindResource("ProgressTitleLabelSelected") as Style;
            this.InvalidateVisual();
            // DragMove blocks until the mouse button is released, so the selected styles stay for
            // the whole drag and the restore below runs once the drag ends.
            DragMove();

            //restore manually
            TitleRectangle.Style = FindResource("ProgressTitleRectangle") as Style;
            ProgressTitleLabel.Style = FindResource("ProgressTitleLabel") as Style;
            this.InvalidateVisual();
        }
        #endregion //EventHandlers
    }
}
