/*
 * Defines WPF command bindings that change TCP/IP stack settings and per-interface network
 * settings for the control panel. Each execute handler marks its command as running and parses
 * e.Parameter. Stack settings take a single number; interface settings take an interface name
 * followed by a value. The handler writes through ConfigRtxNetworkTcpip or an interface object
 * looked up with ConfigRtxNetwork.GetNetworkInterfaceByName, reports parse and set failures
 * through Error, and then clears the running flag, with several handlers also asking
 * InvalidatePage to refresh the page on screen. Each can-execute handler disables its command
 * while it is running or when a Security permission is missing, and enables it only when the
 * sender is MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.Versioning;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using RTX64MessageBusManaged;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using static Rtx64ControlPanel.RoutedCommands;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// RoutedCommands for the application
    /// </summary>
    public static partial class RoutedCommands
    {
        #region Stack
        #region IP Fragment Timeout
        /// <summary>
        /// Sets the stack IP reassembly timeout from a single unsigned number, writing only when
        /// the value differs from the one already stored. It is gated by the broader stack
        /// permission rather than the stack-config permission used by most bindings here.
        /// </summary>
        static CommandBinding StackIpFragmentTimeoutCmdBindingHandlers => new CommandBinding(StackIpFragmentTimeoutCmd,
            (sender, e) =>
            {
                // The running flag set here is what Extensions.IsRunning reads in the can-execute
                // handler below, so the command reports itself disabled until the matching call at
                // the end of this handler clears it.
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackIpFragmentTimeoutCmdBinding");
                // Marking the event handled stops the routed command from travelling further up
                // the element tree once this binding has processed it.
                e.Handled = true;
                // The as-cast yields null when the current page is not the stack behaviour page,
                // which is why the refresh callback below uses page?. instead of calling the page
                // directly.
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint timeout;
                // uint.TryParse fails on empty text, on negative input such as "-5" and on
                // anything above 4294967295; each of these cases shows the range message instead
                // of writing.
                if (!uint.TryParse(e.Parameter.ToString(), out timeout))
                {
                    Error.DisplayRangeError("IP Fragment Timeout", 1u, uint.MaxValue, "");
                }
                else if (ConfigRtxNetworkTcpip.IPReassemblyTimeout != timeout)
                {
                    // Reached only when the parsed value differs from the stored one, so
                    // resubmitting the same timeout makes no write call. A setter exception is
                    // caught and displayed rather than propagated, so the page refresh and the
                    // running-flag reset below still execute.
                    try
                    {
                        ConfigRtxNetworkTcpip.IPReassemblyTimeout = timeout;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("IP Fragment Timeout", ex);
                    }
                }
                // The refresh runs after success, parse failure and set failure alike, so the page
                // redisplays whatever value the configuration holds afterwards rather than what
                // was typed.
                InvalidatePage(page, () => page?.UpdateStackIpReassmblyTimeout());
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackIpFragmentTimeoutCmdBinding");
            },
            (sender, e) =>
            {
                // A running command is reported as not executable, which keeps a second invocation
                // from starting while this one is still in progress; the permission check uses
                // CanStackCommandExecute.
                if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                // CanExecute starts out false in a CanExecuteRoutedEventArgs, so when the query
                // comes from any sender other than MainWindow the command stays disabled.
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion

        #region Max Arp Entries
        /// <summary>
        /// Sets the maximum number of ARP entries using the same parse, compare-then-write and
        /// refresh sequence as the fragment timeout binding, with its own page update callback.
        /// </summary>
        static CommandBinding StackMaxArpEntriesCmdBindingHandlers => new CommandBinding(StackMaxArpEntriesCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackMaxArpEntriesCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint entries;
                // A value such as "abc" or "-1" fails to parse and produces the range message
                // quoting 1 up to uint.MaxValue.
                if (!uint.TryParse(e.Parameter.ToString(), out entries))
                {
                    Error.DisplayRangeError("Max Arp Entries", 1u, uint.MaxValue, "");
                }
                else if (ConfigRtxNetworkTcpip.MaxArpEntries != entries)
                {
                    try
                    {
                        ConfigRtxNetworkTcpip.MaxArpEntries = entries;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Max Arp Entries", ex);
                    }
                }
                // The refresh is requested on every path so the page field shows the stored ARP
                // entry count even after a rejected value.
                InvalidatePage(page, () => page?.UpdateStackMaxArpEntries());
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMaxArpEntriesCmdBinding");
            },
            (sender, e) =>
            {
                // This binding requires the stack-config permission, unlike the fragment timeout
                // binding above, which uses the stack command permission.
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion

        #region Max Concurrency
        /// <summary>
        /// Sets the stack's maximum concurrency; the flow matches the ARP binding except that a
        /// parse failure shows a plain error message instead of a range message.
        /// </summary>
        static CommandBinding StackMaxConcurrencyCmdBindingHandlers => new CommandBinding(StackMaxConcurrencyCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackMaxConcurrencyCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint concurrency;
                if (!uint.TryParse(e.Parameter.ToString(), out concurrency))
                {
                    Error.DisplayError("Unable to parse maximum concurrency");
                }
                else if (ConfigRtxNetworkTcpip.MaxConcurrency != concurrency)
                {
                    try
                    {
                        ConfigRtxNetworkTcpip.MaxConcurrency = concurrency;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("maximum concurrency", ex);
                    }
                }
                // Refreshes the concurrency field whether or not the write happened.
                InvalidatePage(page, () => page?.UpdateStackMaxConcurrency());
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMaxConcurrencyCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion

        #region Sockets
        /// <summary>
        /// Sets the maximum socket count from a single number and writes it unconditionally, with
        /// no comparison against the stored value first.
        /// </summary>
        static CommandBinding StackMaxSocketsCmdBindingHandlers => new CommandBinding(StackMaxSocketsCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackMaxSocketsCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint sockets;
                if (!uint.TryParse(e.Parameter.ToString(), out sockets))
                {
                    // The message quotes a range of 1 to 1024 sockets; any text that does not
                    // parse as an unsigned integer leads here.
                    Error.DisplayRangeError("maximum number of sockets", 1u, 1024u, "");
                }
                else
                {
                    // Any exception thrown by the MaxSockets setter is shown to the user and
                    // swallowed, so the refresh and flag reset still happen.
                    try
                    {
                        ConfigRtxNetworkTcpip.MaxSockets = sockets;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("maximum number of sockets", ex);
                    }
                }
                InvalidatePage(page, () => page?.UpdateStackMaxSockets());
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMaxSocketsCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion

        #region Reassembly Timeout
        /// <summary>
        /// Writes the same IPReassemblyTimeout property as the fragment timeout binding, but
        /// without first comparing against the stored value, and under the stack-config permission.
        /// </summary>
        static CommandBinding StackIpReassemblyTimeoutCmdBindingHandlers => new CommandBinding(StackIpReassemblyTimeoutCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackIpReassemblyTimeoutCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint timeout;
                if (!uint.TryParse(e.Parameter.ToString(), out timeout))
                {
                    // The parse error reports the raw parameter text, for example "12x", rather
                    // than an allowed range.
                    Error.DisplayParseError("stack IP reassembly timeout", e.Parameter.ToString());
                }
                else
                {
                    try
                    {
                        ConfigRtxNetworkTcpip.IPReassemblyTimeout = timeout;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("stack IP reassembly timeout", ex);
                    }
                }
                // Uses the same page callback as the fragment timeout binding because both change
                // the same setting.
                InvalidatePage(page, () => page?.UpdateStackIpReassmblyTimeout());
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackIpReassemblyTimeoutCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion

        #region Ideal Processor
        /// <summary>
        /// Sets which processor the stack prefers to run on, taking a single unsigned number.
        /// </summary>
        static CommandBinding SetStackIdealProcessorCmdBindingHandlers => new CommandBinding(SetStackIdealProcessorCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetStackIdealProcessorCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint processor;
                if (!uint.TryParse(e.Parameter.ToString(), out processor))
                {
                    // On a parse failure the running flag is cleared before the error dialog
                    // appears, so the command is already re-enabled when the dialog is dismissed;
                    // the page is then refreshed without a callback and the handler returns early.
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetStackIdealProcessorCmdBinding");
                    Error.DisplayParseError("stack ideal processor", e.Parameter);
                    InvalidatePage(page, null);
                    return;
                }
                // The processor number is written without comparing it against the stored value; a
                // setter exception is displayed and execution continues.
                try
                {
                    ConfigRtxNetworkTcpip.IdealProcessor = processor;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack ideal processor", ex);
                }
                // On this path the flag is cleared before the page refresh, the reverse of the
                // order used by most other bindings here.
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetStackIdealProcessorCmdBinding");
                InvalidatePage(page, () => page?.UpdateStackProcessor());
            },
            (sender, e) =>
            {
                // In addition to the running and permission checks, the command is disabled until
                // Security.IsSubSystemConfigured reports true.
                if (!Security.IsSubSystemConfigured || Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Allocation Size 
        /// <summary>
        /// Sets the memory size given to the stack, taking a single unsigned number written without
        /// comparison against the stored value.
        /// </summary>
        static CommandBinding StackMemoryAllocationCmdBindingHandlers => new CommandBinding(StackMemoryAllocationCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackMemoryAllocationCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint size;
                if (!uint.TryParse(e.Parameter.ToString(), out size))
                {
                    // A parse failure shows a range of 1024 to 4194303 kilobytes, then clears the
                    // flag and refreshes the page before the early return, so none of the code
                    // after the check runs.
                    Error.DisplayRangeError("stack allocation size", 1024u, Convert.ToUInt32(4194303UL), " kilobytes");
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMemoryAllocationCmdBinding");
                    InvalidatePage(page, null);
                    return;
                }
                try
                {
                    // Any setter exception is caught and displayed, so the following refresh and
                    // flag reset still run.
                    ConfigRtxNetworkTcpip.Memory = size;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack allocation size", ex);
                }
                // The refresh passes no page-specific callback.
                InvalidatePage(page, null);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMemoryAllocationCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Max Transmission Unit (MTU)
        /// <summary>
        /// Handles the stack MTU command, reporting a range error for input that does not parse as
        /// an unsigned integer.
        /// </summary>
        static CommandBinding StackMTUCmdBindingHandlers => new CommandBinding(StackMTUCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "StackMTUCmdBinding");
                e.Handled = true;
                ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                uint mtu;
                if (!uint.TryParse(e.Parameter.ToString(), out mtu))
                {
                    // The message quotes a range of 1500 to 9000 for text such as "jumbo" or "-1".
                    Error.DisplayRangeError("maximum transmission unit (MTU)", 1500u, 9000u, "");
                }
                // An empty callback is passed, so the refresh carries no page-specific update
                // step.
                InvalidatePage(page, () => { });
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "StackMTUCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #endregion

        #region Network
        #region Default Receive Queue
        /// <summary>
        /// Sets an interface's default receive queue from a parameter of the form "name,queue".
        /// </summary>
        static CommandBinding SetNetworkDefaultReceiveQueueCmdBindingHandlers => new CommandBinding(SetNetworkDefaultReceiveQueueCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkDefaultReceiveQueueCmdBinding");
                // The try/finally guarantees the running flag is cleared even when the handler
                // returns early on a malformed parameter, which the other interface bindings
                // achieve by structuring their code around a single exit.
                try
                {
                    e.Handled = true;
                    // Commas, spaces and tabs all separate fields and empty pieces are dropped, so
                    // "eth0, 2" and "eth0 2" both give ["eth0", "2"], while a name containing a
                    // space splits into three pieces and is rejected by the length check.
                    string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                    if (args.Length != 2)
                    {
                        Error.DisplayError("Invalid default receive queue.");
                        return;
                    }
                    string name = args[0];
                    // The lookup happens before the inner try, so its result stays in scope for
                    // the catch block, which uses it to restore the page.
                    IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                    try
                    {
                        if (nic == null)
                        {
                            // A missing interface is turned into an exception so it reaches the
                            // same catch, and the same error display, as a failing setter.
                            throw new Exception("Can not find interface " + name);
                        }
                        uint queue;
                        if (!uint.TryParse(args[1], out queue))
                        {
                            // A queue value that does not parse is reported but does not reach the
                            // catch, so the page field is left as typed.
                            Error.DisplayParseError("NetworkInterface DefaultReceiveQueue", args[1]);
                        }
                        else if (nic.DefaultReceiveQueue != queue)
                        {
                            nic.DefaultReceiveQueue = queue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a set failure the page's DefaultReceiveQueue text is overwritten
                        // with the interface's current value, so the field reverts to what is
                        // stored; if the interface was not found, nic is null and the field is
                        // left alone.
                        Error.DisplaySetException("NetworkInterface DefaultReceiveQueue", ex);
                        ManageInterfaces page = CurrentPage as ManageInterfaces;
                        if (page != null && nic != null)
                        {
                            page.DefaultReceiveQueue = nic.DefaultReceiveQueue.ToString();
                        }
                    }
                }
                finally
                {
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkDefaultReceiveQueueCmdBinding");
                }
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Filter Driver
        /// <summary>
        /// Creates, renames or removes the filter driver of an interface from a parameter of the
        /// form "name" or "name,filter".
        /// </summary>
        static CommandBinding SetNalFilterDriverCmdBindingHandlers => new CommandBinding(SetNalFilterDriverCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNalFilterDriverCmdBinding");
                e.Handled = true;
                ManageInterfaces page = CurrentPage as ManageInterfaces;
                // Only commas split here, so names with spaces survive and are trimmed afterwards;
                // "eth0," yields a single piece because empty entries are dropped, and is
                // therefore treated the same as "eth0".
                string[] args = e.Parameter.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Accepts exactly one or two pieces, so "eth0,f1,f2" is rejected.
                if (args.Length < 1 || args.Length > 2)
                {
                    Error.DisplayError("Invalid filter name.");
                }
                else
                {
                    string filterName = null;
                    string name = args[0].Trim();
                    if (args.Length > 1)
                    {
                        filterName = args[1].Trim();
                    }
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        // Only the first filter in the returned array is ever changed or deleted;
                        // any further filters are left as they are.
                        IConfigNetworkFilter[] filters = nic.GetAllNetworkFilters();
                        if (filters == null || filters.Length == 0)
                        {
                            // With no existing filter, a filter name creates one via
                            // CreateNetworkFilter(filterName, true, 0u); with no existing filter
                            // and no name, nothing is changed.
                            if (!string.IsNullOrEmpty(filterName))
                            {
                                nic.CreateNetworkFilter(filterName, true, 0u);
                            }
                        }
                        else if (!string.IsNullOrEmpty(filterName))
                        {
                            // With an existing filter and a name, the first filter is repointed at
                            // the new driver instead of a second filter being created.
                            filters[0].FilterDriver = filterName;
                        }
                        else
                        {
                            // With an existing filter and no name, for example a parameter of just
                            // "eth0", the first filter is deleted by its current driver name.
                            nic.DeleteNetworkFilter(filters[0].FilterDriver);
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface filter driver", ex);
                    }
                }
                // The page is refreshed whether the parameter was rejected, applied or failed.
                InvalidatePage(page, null);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalFilterDriverCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Supports TCP IP
        /// <summary>
        /// Turns TCP/IP support on or off for an interface from a parameter of the form "name,true"
        /// or "name,false".
        /// </summary>
        static CommandBinding SetNalInterfaceSupportTcpIpCmdBindingHandlers => new CommandBinding(SetNalInterfaceSupportTcpIpCmd,
            (sender, e) =>
            {
                IConfigNetworkInterface nic = null;
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNalInterfaceSupportTcpIpCmdBinding");
                e.Handled = true;
                // Splits on commas, spaces and tabs, so "eth0 true" and "eth0,true" are
                // equivalent.
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNalInterfaceSupportTcpIpCmd.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        bool supportTcpIp;
                        // bool.TryParse accepts "true" and "false" in any letter case and
                        // surrounding whitespace, but not "1" or "yes", which produce the parse
                        // error.
                        if (!bool.TryParse(args[1], out supportTcpIp))
                        {
                            Error.DisplayParseError("NetworkInterface Support TCPIP", args[1]);
                        }
                        else if (nic.SupportTCPIP != supportTcpIp)
                        {
                            nic.SupportTCPIP = supportTcpIp;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the other bindings, this failure path shows only the exception
                        // message and then propagates the exception.
                        Error.DisplayError("NetworkInterface Support TCPIP\n\n " + ex.Message);
                        // The flag must be cleared before rethrowing, because the exception leaves
                        // the handler before the resets at the end are reached and the command
                        // would otherwise stay disabled.
                        Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceSupportTcpIpCmdBinding");
                        throw;
                    }
                }
                // Outside the interfaces page the handler clears the running flag and returns
                // here.
                if (!(CurrentPage is ManageInterfaces))
                {
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceSupportTcpIpCmdBinding");
                    return;
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceSupportTcpIpCmdBinding");
            },
            (sender, e) =>
            {
                // Uses the stack-config permission even though the setting belongs to an
                // interface.
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Mask
        static CommandBinding SetNetworkInterfaceNetMaskCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceNetMaskCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceNetMaskCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceNetMaskCmd.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        string netmask = args[1];
                        // The comparison ignores case, so resubmitting the stored mask in a
                        // different letter case neither validates nor writes.
                        if (string.Compare(netmask, nic.Netmask, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            // Validation runs before assignment, so if it throws, the catch below
                            // reports the error and the interface's Netmask is left unchanged.
                            Validate.ValidateNetMask(netmask);
                            nic.Netmask = netmask;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface Netmask", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceNetMaskCmdBinding");
            },
            (sender, e) =>
            {
                // Gated by the stack command permission.
                if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region MTU
        /// <summary>
        /// Sets an interface's MTU from a parameter of the form "name,mtu", for example
        /// "eth0,1500".
        /// </summary>
        static CommandBinding SetNetworkInterfaceMtuCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceMtuCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceMtuCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid Maximum Transmission Units (MTU).");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        uint mtu;
                        // A non-numeric or negative MTU is reported as a parse error; a valid
                        // value is written only if it differs from the stored one.
                        if (!uint.TryParse(args[1], out mtu))
                        {
                            Error.DisplayParseError("NetworkInterface MTU", args[1]);
                        }
                        else if (nic.Mtu != mtu)
                        {
                            nic.Mtu = mtu;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A missing interface or a failing setter both end up here as a displayed
                        // error.
                        Error.DisplaySetException("NetworkInterface MTU", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceMtuCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region PCI Bus Location
        /// <summary>
        /// Sets an interface's PCI bus location from a parameter of the form "name,location".
        /// </summary>
        static CommandBinding SetNetworkInterfacePciBusLocationCmdBindingHandlers => new CommandBinding(SetNetworkInterfacePciBusLocationCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfacePciBusLocationCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid PCI bus location.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        string location = args[1];
                        // The case-insensitive comparison skips validation and the write when the
                        // location is unchanged apart from letter case.
                        if (string.Compare(location, nic.PciBusLocation, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            // The location is validated before assignment, so if validation
                            // throws, the stored location is left unchanged.
                            Validate.ValidatePciLocation(location);
                            nic.PciBusLocation = location;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface PciBusLocation", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfacePciBusLocationCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Number Transmit Buffers
        /// <summary>
        /// Sets the number of transmit buffers for an interface from a parameter of the form
        /// "name,count", writing only when the count differs from the stored one.
        /// </summary>
        static CommandBinding SetNetworkInterfaceNumTransmitBuffersCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceNumTransmitBuffersCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceNumTransmitBuffersCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid number of transmit buffers.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        uint buffers;
                        if (!uint.TryParse(args[1], out buffers))
                        {
                            // The parse error quotes the second field as given, for example
                            // "many".
                            Error.DisplayParseError("NetworkInterface NumTransmitBuffers", args[1]);
                        }
                        else if (nic.NumTransmitBuffers != buffers)
                        {
                            nic.NumTransmitBuffers = buffers;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface NumTransmitBuffers", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceNumTransmitBuffersCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Number Receive Buffers
        /// <summary>
        /// Sets the number of receive buffers for an interface using the same "name,count" format
        /// and compare-then-write sequence as the transmit buffer binding.
        /// </summary>
        static CommandBinding SetNetworkInterfaceNumReceiveBuffersCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceNumReceiveBuffersCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceNumReceiveBuffersCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid number of receive buffers.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        uint buffers;
                        if (!uint.TryParse(args[1], out buffers))
                        {
                            Error.DisplayParseError("NetworkInterface NumReceiveBuffers", args[1]);
                        }
                        else if (nic.NumReceiveBuffers != buffers)
                        {
                            nic.NumReceiveBuffers = buffers;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface NumReceiveBuffers", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceNumReceiveBuffersCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Number Transmit Queues
        /// <summary>
        /// Sets the number of transmit queues for an interface from a "name,count" parameter,
        /// writing NumberTransmitQueues only when it changes.
        /// </summary>
        static CommandBinding SetNetworkInterfaceNumTransmitQueuesCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceNumTransmitQueuesCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceNumTransmitQueuesCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid number of transmit queues.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        uint queues;
                        if (!uint.TryParse(args[1], out queues))
                        {
                            Error.DisplayParseError("NetworkInterface NumTransmitQueues", args[1]);
                        }
                        else if (nic.NumberTransmitQueues != queues)
                        {
                            nic.NumberTransmitQueues = queues;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface NumTransmitQueues", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceNumTransmitQueuesCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Number Receive Queues
        /// <summary>
        /// Sets the number of receive queues for an interface from a "name,count" parameter,
        /// writing NumberReceiveQueues only when it changes.
        /// </summary>
        static CommandBinding SetNetworkInterfaceNumReceiveQueuesCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceNumReceiveQueuesCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceNumReceiveQueuesCmdBinding");
                e.Handled = true;
                string[] args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid number of receive queues.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        uint queues;
                        if (!uint.TryParse(args[1], out queues))
                        {
                            Error.DisplayParseError("NetworkInterface NumReceiveQueues", args[1]);
                        }
                        else if (nic.NumberReceiveQueues != queues)
                        {
                            nic.NumberReceiveQueues = queues;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface NumReceiveQueues", ex);
                    }
                }
                // This interface binding, like the other per-interface value bindings, does not
                // request a page refresh; it only clears the running flag.
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceNumReceiveQueuesCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Device Driver
        /// <summary>
        /// Sets the device driver of an interface from a parameter of the form "name,driver".
        /// </summary>
        static CommandBinding SetNetworkInterfaceDriverCmdBindingHandlers => new CommandBinding(SetNetworkInterfaceDriverCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNetworkInterfaceDriverCmdBinding");
                e.Handled = true;
                // Only commas split here, so a driver name containing spaces stays in one piece,
                // while a third comma-separated piece causes rejection.
                string[] args = e.Parameter.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid driver.");
                }
                else
                {
                    string name = args[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + name);
                        }
                        string driver = args[1];
                        // The empty check is a second guard; since empty pieces are dropped by the
                        // split, a parameter like "eth0," already fails the length check above.
                        if (string.IsNullOrEmpty(driver))
                        {
                            Error.DisplayError("Invalid driver name for interface.");
                        }
                        else if (string.Compare(nic.Driver, driver, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            // Reached only when the driver differs from the current one ignoring
                            // letter case.
                            nic.Driver = driver;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface driver", ex);
                    }
                }
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNetworkInterfaceDriverCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #region Maximum Packet Size
        /// <summary>
        /// Sets the maximum packet size of an interface from a parameter of the form "name,size".
        /// </summary>
        static CommandBinding SetNalMaximumPacketSizeCmdBindingHandlers => new CommandBinding(SetNalMaximumPacketSizeCmd,
            (sender, e) =>
            {
                Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNalMaximumPacketSizeCmdBinding");
                e.Handled = true;
                ManageInterfaces page = CurrentPage as ManageInterfaces;
                // Splits on commas only, so "eth0,2048" gives ["eth0", "2048"], while "eth0 2048"
                // stays a single piece and is rejected.
                string[] args = e.Parameter.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length != 2)
                {
                    Error.DisplayError("Invalid maximum packet size.");
                }
                else
                {
                    string name = args[0];
                    IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                    uint packetSize;
                    // The lookup result is used directly inside the try, so any exception raised
                    // while setting MaxPacketSize is displayed under the maximum packet size
                    // heading.
                    if (uint.TryParse(args[1], out packetSize))
                    {
                        try
                        {
                            nic.MaxPacketSize = packetSize;
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("NAL maximum packet size", ex);
                        }
                    }
                    else
                    {
                        // A size that does not parse produces a dialog quoting the whole
                        // parameter, such as "eth0,big", rather than just the size field.
                        Error.DisplayDialog(string.Format("Unable to parse {0}", e.Parameter), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                // The interfaces page is refreshed on every path, including a rejected parameter.
                InvalidatePage(page, null);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalMaximumPacketSizeCmdBinding");
            },
            (sender, e) =>
            {
                if (Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            });
        #endregion
        #endregion
    }
}
