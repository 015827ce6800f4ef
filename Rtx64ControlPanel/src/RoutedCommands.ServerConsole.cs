#pragma warning disable SA1649 // File name should match first type name

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using RennoLix.RTX64;
using RennoLix.RTX64.Config;

using static Rtx64ControlPanel.Error;

namespace Rtx64ControlPanel
{
    #region RoutedCommands
    public static partial class RoutedCommands
    {
        #region RDT COMMANDS ---------------------------------------------------

        // enable/disable RDT
        #region RdtEnableCommand

        /// <summary>
        /// Handles invocation of the RdtEnableCommand. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void RdtEnableCommandCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // The running flag is raised first and lowered last. While it is set, CanExecute
            // reports false, which blocks this command from starting again.
            e.Command.SetIsRunning(true, e.Parameter, nameof(RdtEnableCommandCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            Systembehavior page = CurrentPage as Systembehavior;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("Rdt", e.Parameter);
            }
            else
            {
                RDTState rdtAvailable =
                    result ?
                        RDTState.RDT_ENABLED :
                        RDTState.RDT_DISABLED;

                // The subsystem is written only when the requested state differs from the current
                // one, so a repeated toggle does not call the setter.
                if (ConfigSubsystem.RDT != rdtAvailable)
                {
                    try
                    {
                        ConfigSubsystem.RDT = rdtAvailable;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Rdt", ex);
                    }
                }
            }

            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // Only Available counts as enabled. In the Active state the box is shown unchecked
                // and the grid is disabled.
                bool enable = ConfigSubsystem.RDT == RDTState.RDT_ENABLED;

                if (ConfigSubsystem.RDT == RDTState.RDT_NOT_AVAILABLE)
                {
                    page.RtdGrid.IsEnabled = false;
                }

                page.UseRtdCheckBox.IsChecked = enable;
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(RdtEnableCommandCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the  RdtEnableCommand </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void RdtEnableCommandCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            // While RDT is Active the toggle is refused outright, which matches the disabled grid
            // on the page.
            if (ConfigSubsystem.RDT == RDTState.RDT_NOT_AVAILABLE ||
                e.Command.IsRunning() ||
                !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            // A sender other than MainWindow leaves CanExecute false.
            e.CanExecute = sender is MainWindow f && !e.Command.IsRunning();
        }
        #endregion // RdtEnableCommand

        #endregion // RDT COMMANDS ----------------------------------------------

        #region SEARCH PATH COMMANDS -------------------------------------------
        #region SearchPathCmd

        /// <summary>
        /// Handle invocation of SearchPathCmdBinding Command
        /// </summary>
        /// <param name="sender">The process this command is invoked on </param>
        /// <param name="e">The executed routed event args containing this command's
        /// parameters. </param>
        public static void SearchPathCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(SearchPathCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            SearchPath page = CurrentPage as SearchPath;

            // Entries are separated by ';' and empty entries are dropped. For example,
            // "C:\a;;C:\b;" gives two paths. An empty parameter gives an empty array, which sets
            // an empty search path.
            string[] paths = e.Parameter.ToString().
                Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            try
            {
                ConfigSubsystem.SearchPath = paths;
            }
            catch (Exception ex)
            {
                DisplaySetException("search path", ex);
            }

            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // The list is rebuilt from the stored value rather than from the parameter, so
                // after a failed set it still shows what the subsystem holds.
                page.SearchPathList.Items.Clear();

                foreach (string path in ConfigSubsystem.SearchPath)
                {
                    var editText = new BrowseEditText
                    {
                        Text = path,
                        EditMode = false,
                    };
                    page.SearchPathList.Items.Add(new ListBoxItem { Content = editText });
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(SearchPathCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Handle CanExecute for the SearchPathCmdBinding
        /// </summary>
        /// <param name="sender">The process this command is invoked on </param>
        /// <param name="e">The CanExecuteRoutedEventArgs containing the command
        /// parameter and other execution data </param>
        public static void SearchPathCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the running flag and the general permission control this command.
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = sender is MainWindow;
        }
        #endregion // SearchPathCmd

        #endregion // SEARCH PATH COMMANDS --------------------------------------

        #region SERVER CONSOLE OUTPUT COMMANDS ---------------------------------
        #region ServerAutoCloseCmd

        /// <summary>
        /// Handles invocation of the ServerAutoCloseCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerAutoCloseCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerAutoCloseCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("Server auto close", e.Parameter);
            }
            else
            {
                if (ConfigServerConsole.AutoClose != result)
                {
                    try
                    {
                        ConfigServerConsole.AutoClose = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server auto close", ex);
                    }
                }
            }

            // UpdateRestartStatus runs directly when there is no bound window or when the caller
            // is already on its dispatcher thread. Otherwise it is marshalled onto that thread
            // synchronously.
            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            // The page is refreshed from the stored value, so after a parse or set error the
            // control reverts to the current setting.
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.AutoCloseCheckBox.IsChecked = ConfigServerConsole.AutoClose;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerAutoCloseCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerAutoCloseCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerAutoCloseCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            // These server console settings also require the NAL configuration permission as well
            // as the general one.
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            // Only a MainWindow sender enables the command. Any other sender leaves CanExecute at
            // its default of false.
            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerAutoCloseCmd

        #region ServerDisplayBufferSizeCmd

        /// <summary>
        /// Handles invocation of the ServerDisplayBufferSizeCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerDisplayBufferSizeCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerDisplayBufferSizeCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            const uint MIN_LOG_FILE_SIZE_IN_MB = 1;             // 1 MB

            // Text that is negative, non-numeric or above uint.MaxValue fails to parse and is
            // reported as a range error.
            if (!uint.TryParse(e.Parameter.ToString(), out uint result) ||
                result < MIN_LOG_FILE_SIZE_IN_MB)
            {
                DisplayRangeError("Server display buffer size", MIN_LOG_FILE_SIZE_IN_MB, uint.MaxValue, " mb");
            }
            else
            {
                // The setter is only called for a changed value.
                if (ConfigServerConsole.DisplayBufferSize != result)
                {
                    try
                    {
                        ConfigServerConsole.DisplayBufferSize = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server display buffer size", ex);
                    }
                }
            }

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.BufferSizeTextBox.Text = ConfigServerConsole.DisplayBufferSize.ToString();
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerDisplayBufferSizeCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerDisplayBufferSizeCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerDisplayBufferSizeCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerDisplayBufferSizeCmd

        #region ServerDisplayConsoleCmd

        /// <summary>
        /// Handles invocation of the ServerDisplayConsoleCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerDisplayConsoleCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerDisplayConsoleCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("Server display console", e.Parameter);
            }
            else
            {
                if (ConfigServerConsole.DisplayUserInterface != result)
                {
                    try
                    {
                        ConfigServerConsole.DisplayUserInterface = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server display console", ex);
                    }
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.DisplayAppOutputCheckbox.IsChecked = ConfigServerConsole.DisplayUserInterface;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerDisplayConsoleCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerDisplayConsoleCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerDisplayConsoleCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerDisplayConsoleCmd

        #region ServerLogFolderCmd

        /// <summary>
        /// Handles invocation of the ServerLogFolderCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerLogFolderCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerLogFolderCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            string result = e.Parameter.ToString();

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            // The folder string is passed through without any parsing. Unlike the other console
            // settings, this command does not refresh the restart notice.
            try
            {
                ConfigServerConsole.LogFolder = result;
            }
            catch (Exception ex)
            {
                DisplayException("Error setting log folder.", ex);
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.LogFilePathTextBox.Text = ConfigServerConsole.LogFolder;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerLogFolderCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerLogFolderCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerLogFolderCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerLogFolderCmd

        #region ServerLogFolderMaxSizeCmd

        /// <summary>
        /// Handles invocation of the ServerLogFolderMaxSizeCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerLogFolderMaxSizeCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerLogFolderMaxSizeCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            const uint MIN_LOG_FILE_SIZE_IN_MB = 1;             // 1 MB

            if (!uint.TryParse(e.Parameter.ToString(), out uint result) ||
                result < MIN_LOG_FILE_SIZE_IN_MB)
            {
                DisplayRangeError("Server log folder max size", MIN_LOG_FILE_SIZE_IN_MB, uint.MaxValue, " mb");
            }
            else
            {
                if (ConfigServerConsole.LogFolderMaxSize != result)
                {
                    try
                    {
                        ConfigServerConsole.LogFolderMaxSize = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server log folder max size", ex);
                    }
                }
            }

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.MaxLogFileSizeTextBox.Text =
                        ConfigServerConsole.LogFolderMaxSize.ToString();
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerLogFolderMaxSizeCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerLogFolderMaxSizeCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerLogFolderMaxSizeCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerLogFolderMaxSizeCmd

        #region ServerLogOutputCmd

        /// <summary>
        /// Handles invocation of the ServerLogOutputCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerLogOutputCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerLogOutputCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("Server log output", e.Parameter);
            }
            else
            {
                if (ConfigServerConsole.LogDataToFile != result)
                {
                    try
                    {
                        ConfigServerConsole.LogDataToFile = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server log output", ex);
                    }
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.EnableLoggingCheckbox.IsChecked = ConfigServerConsole.LogDataToFile;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerLogOutputCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerLogOutputCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerLogOutputCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerLogOutputCmd

        #region ServerStartMinimizedCmd

        /// <summary>
        /// Handles invocation of the ServerStartMinimizedCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerStartMinimizedCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerStartMinimizedCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("Server start minimized", e.Parameter);
            }
            else
            {
                if (ConfigServerConsole.StartMinimized != result)
                {
                    try
                    {
                        ConfigServerConsole.StartMinimized = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server start minimized", ex);
                    }
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.StartMinimizedCheckbox.IsChecked = ConfigServerConsole.StartMinimized;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerStartMinimizedCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerStartMinimizedCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerStartMinimizedCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerStartMinimizedCmd

        #region ServerTCPPortCmd

        /// <summary>
        /// Handles invocation of the ServerTCPPortCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerTCPPortCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerTCPPortCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            const ushort minPort = 1;

            // The ushort parse rejects anything above 65535, and the explicit check rejects 0.
            // This leaves 1 to 65535.
            if (!ushort.TryParse(e.Parameter.ToString(), out ushort result) ||
                result < minPort)
            {
                DisplayRangeError("Server TCP port", minPort, ushort.MaxValue, "");
            }
            else
            {
                if (ConfigServerConsole.TCPPort != result)
                {
                    try
                    {
                        ConfigServerConsole.TCPPort = result;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server TCP port", ex);
                    }
                }
            }

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.PortTextBox.Text = ConfigServerConsole.TCPPort.ToString();
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerTCPPortCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerTCPPortCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerTCPPortCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerTCPPortCmd

        #region ServerUsePerProcessConsolesCmd

        /// <summary>
        /// Handles invocation of the ServerUsePerProcessConsolesCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void ServerUsePerProcessConsolesCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(ServerUsePerProcessConsolesCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            ConfigProcOutput page = CurrentPage as ConfigProcOutput;

            if (!bool.TryParse(e.Parameter.ToString(), out bool enabled))
            {
                DisplayParseError("Server use per process consoles", e.Parameter);
            }
            else
            {
                if (ConfigServerConsole.UsePerProcessConsoles != enabled)
                {
                    try
                    {
                        ConfigServerConsole.UsePerProcessConsoles = enabled;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("Server use per process consoles", ex);
                    }
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    MainWindow.This.UpdateRestartStatus();
                });
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    // The two radio buttons are always set to opposite values from the single
                    // stored flag.
                    page.SingleConsoleRadioButton.IsChecked = !ConfigServerConsole.UsePerProcessConsoles;
                    page.IndividualConsoleRadioButton.IsChecked = ConfigServerConsole.UsePerProcessConsoles;
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(ServerUsePerProcessConsolesCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the ServerUsePerProcessConsolesCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void ServerUsePerProcessConsolesCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // ServerUsePerProcessConsolesCmd
        #endregion // SERVER CONSOLE OUTPUT COMMANDS ---------------------------

        #region STACK CONFIG COMMANDS ------------------------------------------
        #region SetNetworkInterfaceDeviceinstanceIdCmd

        /// <summary>
        /// Handles invocation of the SetNetworkInterfaceDeviceinstanceIdCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// The parameter is the interface name and the new device instance id separated by
        /// a comma, space or tab.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void SetNetworkInterfaceDeviceinstanceIdCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // The running flag is raised before anything else and lowered as the last step. While
            // it is set, the matching CanExecute handler reports false, so the command cannot be
            // started again until this one has finished.
            e.Command.SetIsRunning(true, e.Parameter, nameof(SetNetworkInterfaceDeviceinstanceIdCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete

            IConfigNetworkInterface configIf = null;
            e.Handled = true;

            string[] parms = e.Parameter.ToString().Split
                    (new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);

            // The parameter must split into exactly two tokens. Commas, spaces and tabs all
            // separate tokens, and empty tokens are dropped. For example, "eth0, PCI\X" becomes
            // ["eth0", "PCI\X"]. A name or id that contains a space gives three or more tokens and
            // is rejected here.
            if (parms.Length != 2)
            {
                DisplayError($"Invalid parameter(s) passed to {nameof(SetNetworkInterfaceDeviceinstanceIdCmd)}.");
            }
            else
            {
                string interfaceName = parms[0];
                string result = parms[1];

                try
                {
                    configIf = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);

                    // A failed lookup is turned into an exception so that it is reported through
                    // the same DisplaySetException path as a failed write.
                    if (configIf == null)
                    {
                        throw new Exception("Can not find interface " + interfaceName);
                    }

                    configIf.DeviceInstanceID = result;
                }
                catch (Exception ex)
                {
                    DisplaySetException("NetworkInterface deviceinstance", ex);
                }
            }

            Page p = CurrentPage;

            if (p is ManageInterfaces page)
            {
                InvalidatePage(page, () =>
                {
                    // configIf is still null when the parameter was rejected or the lookup failed,
                    // so in those cases the page is given null.
                    page.NalDeviceInstanceId = configIf?.DeviceInstanceID;
                });
            }

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(SetNetworkInterfaceDeviceinstanceIdCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the SetNetworkInterfaceDeviceinstanceIdCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void SetNetworkInterfaceDeviceinstanceIdCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            // Network interface naming is controlled only by the stack configuration permission.
            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // SetNetworkInterfaceDeviceinstanceIdCmd

        #region SetNetworkInterfaceFriendlyNameCmd

        /// <summary>
        /// Handles invocation of the SetNetworkInterfaceFriendlyNameCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// The arguments is the interface name and the new
        /// friendly name separated by a comma
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void SetNetworkInterfaceFriendlyNameCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(SetNetworkInterfaceFriendlyNameCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete

            IConfigNetworkInterface configIf = null;
            e.Handled = true;

            // Only a comma separates the two parts here, so spaces inside either name are kept.
            // For example, "Ethernet 2,Lab NIC" gives the interface "Ethernet 2" and the friendly
            // name "Lab NIC".
            string[] parms = e.Parameter.ToString().Split
                (new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            string friendlyName = string.Empty;
            // An empty or all-comma parameter gives zero tokens, and three or more parts are too
            // many. Both cases are rejected.
            if (parms.Length <= 0 || parms.Length > 2)
            {
                DisplayError("Invalid Name.");
            }
            else
            {
                string interfaceName = parms[0];
                // With a single token, friendlyName stays empty, so the interface's friendly name
                // is set to the empty string.
                if (parms.Length == 2)
                {
                    friendlyName = parms[1];
                }

                // string.Compare is case-sensitive and culture-aware. When the friendly name
                // equals the interface name, nothing is written and configIf stays null, so the
                // page is shown an empty name.
                if (string.Compare(interfaceName, friendlyName) != 0)
                {
                    try
                    {
                        configIf = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);

                        if (configIf == null)
                        {
                            throw new Exception("Can not find interface " + interfaceName);
                        }

                        configIf.FriendlyName = friendlyName;
                    }
                    catch (Exception ex)
                    {
                        DisplaySetException("NetworkInterface FriendlyName", ex);
                    }
                }
            }

            Page p = CurrentPage;

            if (p is ManageInterfaces page)
            {
                // The value is read here, outside the callback, so the callback only uses a local
                // string that has already been resolved to non-null.
                string friendlyNameInner = "";
                if (configIf != null)
                {
                    friendlyNameInner = configIf.FriendlyName ?? "";
                }
                InvalidatePage(page, () =>
                {
                    page.InterfaceFriendlyName = friendlyNameInner ?? "";
                });
            }

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(SetNetworkInterfaceFriendlyNameCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the SetNetworkInterfaceFriendlyNameCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void SetNetworkInterfaceFriendlyNameCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // SetNetworkInterfaceFriendlyNameCmd
        #endregion // STACK CONFIG COMMANDS -------------------------------------

        #region MEMORY BEHAVIOR ------------------------------------------------
        #region RequestLocalMemoryCmd

        /// <summary>
        /// Handle invocation of the RequestLocalMemorCmd. This routine handles management of the
        /// IsRunning parameter and executes the command on the server. Individual binding for
        /// this routine will manage displaying any changed data on the form.
        /// </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> Executed routed event args containing the command parameter </param>
        public static void RequestLocalMemoryCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(true, e.Parameter, nameof(RequestLocalMemoryCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
            e.Handled = true;

            MemoryBehavior page = CurrentPage as MemoryBehavior;

            if (!bool.TryParse(e.Parameter.ToString(), out bool result))
            {
                DisplayParseError("use local memory", e.Parameter);
            }
            else
            {
                // Unlike the other handlers, this one writes the value without first comparing it
                // with the current one.
                try
                {
                    ConfigSubsystem.EnableLocalMemory = result;
                }
                catch (Exception ex)
                {
                    DisplaySetException("use local memory", ex);
                }
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    // The radios are set on the page's own dispatcher. The Windows memory radio is
                    // always the inverse of the local memory radio.
                    page.Dispatcher.Invoke(() =>
                    {
                        page.UseLocalMemoryRadio.IsChecked = ConfigSubsystem.EnableLocalMemory;
                        page.UseWindowsMemoryRadio.IsChecked = !page.UseLocalMemoryRadio.IsChecked;
                    });
                }
            });

#pragma warning disable CS0618 // Type or member is obsolete
            e.Command.SetIsRunning(false, e.Parameter, nameof(RequestLocalMemoryCmdBinding));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary> Handles the CanExecut for the RequestLocalMemoryCmd </summary>
        /// <param name="sender"> The object this command executed on </param>
        /// <param name="e"> CanExecuteRoutedEventArgs </param>
        public static void RequestLocalMemoryCmdBinding(object sender, CanExecuteRoutedEventArgs e)
        {
            // The memory source is controlled by the general permission only.
            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            switch (sender)
            {
                case MainWindow _:
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
        }
        #endregion // RequestLocalMemoryCmd
        #endregion // MEMORY BEHAVIOR -------------------------------------------
    } // class RoutedCommands
    #endregion // RoutedCommands
} // RTX64ControlPanel
