/*
 * User control for the motion view; its only added behavior opens help.
 */
using KsTuning.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for MotionView.xaml
	/// </summary>
	public partial class MotionView : KUserControl
    {
        public MotionView()
        {
            InitializeComponent();
        }

        private void btnViewHelp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the motion profile type topic, passing the help home page and shared message
            // box service.
            HtmlViewer.OpenHtmlPage(DocumentLinks.Concepts_MotionProfileType, DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }
    }
}
