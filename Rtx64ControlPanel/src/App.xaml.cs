using System.Runtime.CompilerServices;
using System.Windows;

[assembly: InternalsVisibleTo("Rtx64ControlPanel.Tests")]

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The program's start: the generated Main runs this application, which opens MainWindow
    /// and hands the shared resource dictionary to the commands and pages that read it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            RoutedCommands.ControlPanelResourceDict = Resources;
            base.OnStartup(e);
        }
    }
}
