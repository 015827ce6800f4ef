/*
 * Dialog that binds to itself and opens a runtime help topic when its help element is clicked,
 * showing an error message if opening fails. Window_Loaded records a window in a static field, and
 * LaunchHelp uses that window both as the dispatcher and as the message box owner, so help can
 * only be launched after the dialog has loaded.
 */
using RennoLix.RTX64.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for ShutdownHandlerPending.xaml
    /// </summary>
    public partial class ShutdownHandlerPending : Window
    {
        /// <summary>
        /// The enum member's integer value rendered as a decimal string.
        /// </summary>
        private static readonly string HelpTopicId = ((int)HelpTopic.control_panel_force_stop).ToString();
        internal static Window currentWindow;
        public ShutdownHandlerPending()
        {
            InitializeComponent();
            this.DataContext = this;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This stores whichever application window is active at load, which may not be this
            // dialog. When no window is active, this dialog is stored.
            currentWindow = Application.Current.Windows.OfType<Window>()
                                .SingleOrDefault(w => w.IsActive) ?? this;
        }

        private static async Task LaunchHelp()
        {
            await Task.Run(() =>
            {
                // Invoke runs the delegate synchronously on the recorded window's UI thread, so
                // the help call and MessageBox run there rather than on the pool thread.
                currentWindow.Dispatcher.Invoke(
                    (Action)delegate ()
                    {
                        if (!Utility.OpenRuntimeHelpTopic(HelpTopicId))
                        {
                            MessageBox.Show(currentWindow, Utility.OpenHelpTopicFailureMessage, "RTX64 Control Panel", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    });
            });
        }

        /// <summary>
        /// Async void because it is an event handler.
        /// </summary>
        private async void Help_MouseUpAsync(object sender, MouseButtonEventArgs e)
        {
            await LaunchHelp();
        }
    }
}
