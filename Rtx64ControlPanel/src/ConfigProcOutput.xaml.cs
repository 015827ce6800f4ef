/*
 * The page shows and edits the server console output settings. On load it reads the current values
 * from a disposable ServerConsole config object, fills the checkboxes, radio buttons and text
 * boxes, and shows the allowed numeric ranges. Each change in the user interface is sent as a
 * string argument ("True", "False" or the raw text) to a routed command executed against
 * RoutedCommands.BoundWindow. Text boxes commit either when they lose focus or when Enter is
 * pressed. After a command runs, the enabled state of the auto-close checkbox and of the logging
 * panel is re-read from RoutedCommands.ConfigServerConsole, so those controls follow the stored
 * setting and not the control that was just clicked.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public partial class ConfigProcOutput : Page
    {
        public delegate void ChangeTitleDelegate(string title);

        /// <summary>
        /// Reads the shared RoutedCommands.ConfigServerConsole object rather than this page's
        /// controls, so the value reflects the setting as the commands last left it.
        /// </summary>
        public static bool AutoCloseCheckBoxEnabled
        {
            get { return RoutedCommands.ConfigServerConsole.UsePerProcessConsoles; }
        }

        public ConfigProcOutput()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the current page and the help topic first, then copies each setting from a
        /// short-lived config object that is disposed at the end of the using block.
        /// </summary>
        private void ConfigProcOutputPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_application_output).ToString(CultureInfo.CurrentCulture));
            // Populate the configuration items with the current settings
            using (var config = new RennoLix.RTX64.Config.ServerConsole())
            {
                // Display application output/error
                DisplayAppOutputCheckbox.IsChecked = config.DisplayUserInterface;

                // Enable a single or a multiple consoles
                SingleConsoleRadioButton.IsChecked = !config.UsePerProcessConsoles;
                IndividualConsoleRadioButton.IsChecked = config.UsePerProcessConsoles;
 
                // Auto close consoles
                AutoCloseCheckBox.IsChecked = config.AutoClose;

                // Size in characters to buffer the output in the console
                BufferSizeTextBox.Text = config.DisplayBufferSize.ToString();

                // Start consoles minimized
                StartMinimizedCheckbox.IsChecked = config.StartMinimized;

                // Port to be used for remote monitoring
                PortTextBox.Text = config.TCPPort.ToString();

                // Enable logging output to files
                EnableLoggingCheckbox.IsChecked = config.LogDataToFile;

                // Folder path to use for logging
                LogFilePathTextBox.Text = config.LogFolder;

                // Maximum size for the log files
                MaxLogFileSizeTextBox.Text = config.LogFolderMaxSize.ToString();

                // Enabled states come from RoutedCommands.ConfigServerConsole, not from the local
                // config just read; these are separate objects, so a difference between them shows
                // up here.
                AutoCloseCheckBox.IsEnabled = RoutedCommands.ConfigServerConsole.UsePerProcessConsoles;
                LoggingStackPanel.IsEnabled = RoutedCommands.ConfigServerConsole.LogDataToFile;
            }
            // These texts only display the limits, for example "(1 - 65535)" for the port from
            // ushort.MaxValue; nothing in this page enforces them.
            BufferSizeRangeTextBlock.Text =
                string.Format(CultureInfo.CurrentCulture, "(1 - {0})", uint.MaxValue);
            PortRangeTextBlock.Text =
                string.Format(CultureInfo.CurrentCulture, "(1 - {0})", ushort.MaxValue);
            LogSizeRangeTextBlock.Text =
                string.Format(CultureInfo.CurrentCulture, "({0} - {1})", 1, uint.MaxValue);

        }

        private void DisplayAppOutputCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerDisplayConsoleCmd.Execute("True", RoutedCommands.BoundWindow);
        }
        
        private void DisplayAppOutputCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerDisplayConsoleCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        private void SingleConsoleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The command must run before the re-read on the next line; reading first would enable
            // the auto-close checkbox from the old value.
            RoutedCommands.ServerUsePerProcessConsolesCmd.Execute("False", RoutedCommands.BoundWindow);
            AutoCloseCheckBox.IsEnabled = RoutedCommands.ConfigServerConsole.UsePerProcessConsoles;
        }

        private void AutoCloseCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerAutoCloseCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        private void AutoCloseCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerAutoCloseCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        private void IndividualConsoleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // This is the counterpart of the single-console handler: it turns per-process consoles
            // on and then re-reads the setting, which enables auto close.
            RoutedCommands.ServerUsePerProcessConsolesCmd.Execute("True", RoutedCommands.BoundWindow);
            AutoCloseCheckBox.IsEnabled = RoutedCommands.ConfigServerConsole.UsePerProcessConsoles;
        }

        private void StartMinimizedCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerStartMinimizedCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        private void StartMinimizedCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerStartMinimizedCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Both the focus-loss path and the Enter path end in SetPort, so typing a port and
        /// clicking elsewhere commits it the same way as pressing Enter.
        /// </summary>
        private void PortTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetPort(sender);
        }

        private void PortTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return; // Only do something if Enter was pressed
            MainWindow.AdvanceFocus(); // Lose focus and trigger the commit
            SetPort(sender);
            e.Handled = true; // Don't reset the focus to this control
        }

        /// <summary>
        /// Returns silently when the sender is not a TextBox. Otherwise the text is passed exactly
        /// as typed, with no parsing or range check in this method.
        /// </summary>
        static void SetPort(object sender)
        {
            if (!(sender is TextBox textbox)) return;
            
            RoutedCommands.ServerTCPPortCmd.Execute(textbox.Text, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// After the command runs, the logging panel's enabled state is taken from the stored
        /// LogDataToFile value, so the panel follows the saved setting and not IsChecked.
        /// </summary>
        private void EnableLoggingCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerLogOutputCmd.Execute("True", RoutedCommands.BoundWindow);
            LoggingStackPanel.IsEnabled = RoutedCommands.ConfigServerConsole.LogDataToFile;
        }

        private void EnableLoggingCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.ServerLogOutputCmd.Execute("False", RoutedCommands.BoundWindow);
            LoggingStackPanel.IsEnabled = RoutedCommands.ConfigServerConsole.LogDataToFile;
        }

        private void MaxLogFileSizeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetMaxLogFileSize(sender);
        }

        private void MaxLogFileSizeTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return; // Only do something if Enter was pressed
            MainWindow.AdvanceFocus(); // Lose focus and trigger the commit
            SetMaxLogFileSize(sender);
            e.Handled = true; // Don't reset the focus to this control
        }

        /// <summary>
        /// Works the same way as SetPort. A null or non-TextBox sender is ignored, and the text
        /// goes to the command unparsed.
        /// </summary>
        private static void SetMaxLogFileSize(object sender)
        {
            var textbox = sender as TextBox;
            if (textbox == null) return;
            RoutedCommands.ServerLogFolderMaxSizeCmd.Execute(textbox.Text, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Only warns. A path longer than 175 characters, for example one of 176, shows the dialog,
        /// but the caller still goes on to save the path afterwards.
        /// </summary>
        private void FolderLengthWarning(string path)
        {
            if (path.Length > 175)
            {
                MessageBoxResult dialogResult = Xceed.Wpf.Toolkit.MessageBox.Show("The name of the log folder might exceed the character limit, which could cause logging to fail.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The warning dialog appears before the folder is saved, and this handler reads the named
        /// text box directly rather than using the sender.
        /// </summary>
        private void LogFilePathTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            FolderLengthWarning(LogFilePathTextBox.Text);
            SetLogFolder(LogFilePathTextBox.Text);
        }

        private void LogFilePathTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return; // Only do something if Enter was pressed
            MainWindow.AdvanceFocus(); // Lose focus and trigger the commit
            FolderLengthWarning(LogFilePathTextBox.Text);
            SetLogFolder(LogFilePathTextBox.Text);
            e.Handled = true; // Don't reset the focus to this control
        }

        void SetLogFolder(string path)
        {
            // The comparison uses the current culture and ignores case, so changing "C:\Logs" to
            // "c:\logs" sends no command. InvalidateVisual runs whether or not a command was sent.
            if (string.Compare(path, RoutedCommands.ConfigServerConsole.LogFolder, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                RoutedCommands.ServerLogFolderCmd.Execute(path, RoutedCommands.BoundWindow);
            }
            InvalidateVisual();
        }

        private void LogFileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Returns when the dialog is cancelled or when the selected path is empty or
                // whitespace. The Windows Forms dialog is disposed by the using block.
                if (!(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK && !String.IsNullOrWhiteSpace(dlg.SelectedPath))) return;

                FolderLengthWarning(dlg.SelectedPath);

                SetLogFolder(dlg.SelectedPath);
            }
        }


        private void BufferSizeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetBufferSize(sender);
        }

        /// <summary>
        /// Enter moves focus away from the text box and then commits the buffer size explicitly.
        /// Marking the event handled stops further key processing for this key-up.
        /// </summary>
        private void BufferSizeTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return; // Only do something if Enter was pressed
            MainWindow.AdvanceFocus(); // Lose focus and trigger the commit
            SetBufferSize(sender);
            e.Handled = true; // Don't reset the focus to this control
        }

        static void SetBufferSize(object sender)
        {
            var textbox = sender as TextBox;
            if (textbox == null) return;
            RoutedCommands.ServerDisplayBufferSizeCmd.Execute(textbox.Text, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Shared handler for the numeric text boxes; the filtering of key-down input to integer
        /// keys is done in RTX64WPFUtility.
        /// </summary>
        private void RestrictToInteger_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewKeyDownLimitKeyToIntegers(sender, e);
        }

        /// <summary>
        /// Shared handler for the log path text box; the filtering of typed text for path
        /// characters is done in RTX64WPFUtility.
        /// </summary>
        private void RestrictIllegalPathChars_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitTextforPath(sender, e);

        }
    }
}
