/*
 * Turns text command messages into actions on the control panel window, and checks the two log
 * size fields on the monitoring page. ProcessCommand parses a message and passes its fields to
 * CommandExecute. CommandExecute drops the message when its session id differs from this process's
 * session or when it names a shell-launch command. Otherwise it looks the name up among the bound
 * window's command bindings with GetRoutedCommand. A navigation target must resolve to a known
 * page before the command runs against RoutedCommands.BoundWindow. Both validation rules check a
 * typed value against a slider's range and, on failure, show an error and put the stored value
 * back into the label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoLix.RTX64.Utility;
using Utility = RennoLix.RTX64.Utility.Utility;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Exposes a native window handle through the Windows Forms IWin32Window interface.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }
        public IntPtr Handle { get; private set; }
    }

    // Data validation rule for the "Maximum Size of Log files" field (on the Monitoring & Logging page.)
    public class LogSizeRule : ValidationRule
    {
        /// <summary>
        /// Passes any value when the current page is not MonitorSettings, because the slider bounds
        /// come from that page. Parsing uses the current culture, not the cultureInfo argument.
        /// With a slider range of 1 to 100, "50" passes and "150" fails. "abc" also fails, because
        /// the parse exception is caught and gets the same message.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            MonitorSettings monitorSettingsPage = RoutedCommands.CurrentPage as MonitorSettings;
            if (monitorSettingsPage == null)
            {
                return new ValidationResult(true, null);
            }
            StringBuilder sb = new StringBuilder();
            if (value == null)
            {
                sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                    "maximum log file size", monitorSettingsPage.MonitorLogSlider.Minimum,
                    monitorSettingsPage.MonitorLogSlider.Maximum);
            }
            else
            {
                try
                {
                    var size = int.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                    if (size < monitorSettingsPage.MonitorLogSlider.Minimum ||
                        size > monitorSettingsPage.MonitorLogSlider.Maximum)
                    {
                        sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                            "maximum log file size", monitorSettingsPage.MonitorLogSlider.Minimum,
                            monitorSettingsPage.MonitorLogSlider.Maximum);
                    }
                }
                catch (Exception)
                {
                    sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                        "maximum log file size", monitorSettingsPage.MonitorLogSlider.Minimum,
                        monitorSettingsPage.MonitorLogSlider.Maximum);
                }
            }

            if (sb.Length == 0)
            {
                return new ValidationResult(true, null);
            }

            // On failure the error is shown first, then the label is set back to the subsystem's
            // current LogSizeMax. The false result carries the message to the binding.
            Error.DisplayError(string.Format("Error setting maximum log file size to {0}.\n\n{1}", value, sb));
            monitorSettingsPage.MonitorLogSizeLabel.Text = RoutedCommands.MonitorSubsystem.LogSizeMax.ToString();
            return new ValidationResult(false, sb.ToString());
        }
    }

    // Data validation rule for the "Maximum Size on Disk (for Trace Log folder)" field (on the Monitoring & Logging page.)
    public class LogFolderSizeRule : ValidationRule
    {
        /// <summary>
        /// Works the same way as LogSizeRule but reads the folder slider and restores
        /// MaximumFolderSize.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            MonitorSettings monitorSettingsPage = RoutedCommands.CurrentPage as MonitorSettings;
            if (monitorSettingsPage == null)
            {
                return new ValidationResult(true, null);
            }
            StringBuilder sb = new StringBuilder();
            if (value == null)
            {
                sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                    "maximum allowed disk space", monitorSettingsPage.MonitorLogFolderSlider.Minimum,
                    monitorSettingsPage.MonitorLogFolderSlider.Maximum);
            }
            else
            {
                try
                {
                    var size = int.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                    if (size < monitorSettingsPage.MonitorLogFolderSlider.Minimum ||
                        size > monitorSettingsPage.MonitorLogFolderSlider.Maximum)
                    {
                        sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                            "maximum allowed disk space", monitorSettingsPage.MonitorLogFolderSlider.Minimum,
                            monitorSettingsPage.MonitorLogFolderSlider.Maximum);
                    }
                }
                catch (Exception)
                {
                    sb.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).",
                        "maximum allowed disk space", monitorSettingsPage.MonitorLogFolderSlider.Minimum,
                        monitorSettingsPage.MonitorLogFolderSlider.Maximum);
                }
            }

            if (sb.Length == 0)
            {
                return new ValidationResult(true, null);
            }

            Error.DisplayError(string.Format("Error setting maximum allowed disk space to {0}.\n\n{1}", value, sb));
            monitorSettingsPage.MonitorLogFolderSizeLabel.Text = RoutedCommands.MonitorSubsystem.MaximumFolderSize.ToString();
            return new ValidationResult(false, sb.ToString());
        }
    }

    public class ProcessMessages
    {
        #region Private methods

        /// <summary>
        /// Filled on the first read of Pages and reused after that. Because only Count is checked,
        /// an empty result makes the next read scan the assembly again.
        /// </summary>
        static readonly List<string> _pages = new List<string>();
        static IEnumerable<string> Pages
        {
            get
            {
                if (_pages.Count != 0)
                {
                    return _pages;
                }

                // Only types whose direct base is Page are listed, under their type name plus
                // ".xaml", so MonitorSettings becomes "MonitorSettings.xaml".
                foreach (TypeInfo info in Assembly.GetAssembly(typeof(MainWindow)).DefinedTypes)
                {
                    if (info.BaseType == typeof(Page))
                    {
                        _pages.Add(info.Name + ".xaml");
                    }
                }
                return _pages;
            }
        }

        static void CommandExecute(string command, string parameter, string sessionId, string userid)
        {
            // Messages meant for another Windows session are ignored. The ids are compared as
            // strings, ignoring case.
            if (string.Compare(Process.GetCurrentProcess().SessionId.ToString(), sessionId, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                return;
            }

            // These shell-launch command names are dropped before any lookup, whatever binding
            // exists for them.
            if (
                    new[] { "LaunchShellCmd", "LaunchRelativeShellCmd" }.Any(
                        _ => string.Compare(command, _, StringComparison.CurrentCultureIgnoreCase) == 0)
                )
            {
                return;
            }

            RoutedUICommand routedCommand;
            // Unknown command names are ignored without error.
            if (!GetRoutedCommand(command, out routedCommand))
            {
                return;
            }

            // A null parameter becomes empty, so the string handling below does not need null
            // checks.
            string par = parameter ?? string.Empty;

            if (string.Compare(command, "NavigateToPageCmd", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                // FileInfo is used only to read the extension. "MonitorSettings" becomes
                // "MonitorSettings.xaml", while "MonitorSettings.xaml" stays as it is.
                FileInfo file = new FileInfo(par);
                if (file.Extension.Length < 1)
                {
                    par += ".xaml";
                }

                string shortName = par;
                // A bare name gets the pack resource prefix, giving
                // "/Rtx64Controlpanel;component/Pages/MonitorSettings.xaml". A path that already
                // has the prefix keeps it, and shortName has the prefix stripped.
                if (!shortName.StartsWith("/Rtx64Controlpanel;component/Pages/", StringComparison.CurrentCultureIgnoreCase))
                {
                    par = "/Rtx64Controlpanel;component/Pages/" + shortName;
                }
                else
                {
                    shortName = par.Substring("/Rtx64Controlpanel;component/Pages/".Length);
                }

                // shortName must equal a page file name exactly, ignoring case. Subfolder paths or
                // names of non-page types therefore stop the command here.
                if (!Pages.Any(page => string.Compare(shortName, page, StringComparison.CurrentCultureIgnoreCase) == 0))
                {
                    return;
                }
            }

            // The normalized parameter is passed as the command parameter, with the bound window
            // as the target.
            routedCommand.Execute(par, RoutedCommands.BoundWindow);
        }

        #endregion

        /// <summary>
        /// Any exception from parsing the message or running the command is written to the console
        /// and not passed on to the caller.
        /// </summary>
        public static void ProcessCommand(string commandString)
        {
            try
            {
                Utility.Message msg = new Utility.Message(commandString);
                CommandExecute(msg.Command, msg.Parameter, msg.SessionId.ToString(), msg.UserId);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Returns the first binding whose command is a RoutedUICommand whose Name matches arg,
        /// ignoring case. If none matches, it returns false and leaves routedCommand null.
        /// </summary>
        public static bool GetRoutedCommand(string arg, out RoutedUICommand routedCommand)
        {
            routedCommand = null;
            foreach (RoutedUICommand internalRoutedCommand in RoutedCommands.BoundWindow.CommandBindings.OfType<CommandBinding>()
                .Select(cmdbinding => cmdbinding.Command).OfType<RoutedUICommand>()
                .Where(internalRoutedCommand => string.Compare(internalRoutedCommand.Name, arg, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                routedCommand = internalRoutedCommand;
                return true;
            }
            return false;
        }
    }
}
