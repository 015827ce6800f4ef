/*
 * When the page loads, it registers itself as the current page and sets the help topic to the
 * subsystem topic's numeric value, as a string.
 */
using System.Windows.Controls;
using static Rtx64ControlPanel.RoutedCommands;

namespace Rtx64ControlPanel
{
    public partial class ConfigSubsystem : Page
    {
        public ConfigSubsystem()
        {
            InitializeComponent();
        }

        void ConfigureSubSystemLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_subsystem).ToString());
        }
    }
}
