using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.Config;

namespace RtssKill
{
    /// <summary>
    /// Entry point: handles help, the scheduled-process list, and listing or stopping running RTSS
    /// processes by PID.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var rtssKill = new RtssKill();

            // show usage
            if (args.Any(s => string.Compare("/?", s, StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare("/help", s, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                // Help wins over every other argument and is shown without checking the subsystem
                // state.
                Console.WriteLine(rtssKill.Usage());
                return;
            }

            // /s is only recognised as the first argument.
            if (args.Length != 0)
            {
                // show scheduled processes.
                if (string.Compare("/s", args[0], StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // no extra parameters show scheduled processes.
                    if (args.Length == 1)
                    {
                        // Returns before the subsystem state check, so the scheduled list is shown
                        // even when the subsystem is stopped.
                        rtssKill.ShowScheduledTaskInfo();
                        return;
                    }

                    // Remove scheduled process (or set of processes) and then show scheduled processes.
                    if (args.Length >= 2)
                    {
                        // Every ID is parsed before any removal, so one bad ID removes nothing.
                        int orderId = -1;
                        var indexes = new List<int>();

                        // make sure all param are valid ints
                        for (int i = 1; i < args.Length; i++)
                        {
                            // add orderIds as ints to a list of ints.
                            if (Int32.TryParse(args[i], out orderId))
                            {
                                indexes.Add(orderId);
                            }
                            else
                            {
                                Console.WriteLine(args[i] + " is not a valid orderID");
                                Console.WriteLine(rtssKill.Usage());
                                return;
                            }
                        }

                        // order the indexes in descending order first.
                        var OrderedIndexes = indexes.OrderByDescending(x => x).ToList();


                        // remove the scheduled process(es).
                        foreach (var index in OrderedIndexes)
                        {
                            //Open the Scheduler.
                            using (RennoLix.RTX64.Config.Subsystem rtosSubsystem = new RennoLix.RTX64.Config.Subsystem())
                            {
                                // A failed removal is reported and the remaining IDs are still
                                // tried.
                                try
                                {
                                    rtosSubsystem.RemoveScheduledProcess(index);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Failed to remove scheduledTask with orderID " + index + ",\n\tReason: " + ex.Message);
                                }
                            }
                        }

                        // show the new live processes.
                        rtssKill.ShowScheduledTaskInfo();
                        return;
                    }
                }
            }
            // set ShowAll to true if /showhidden 
            foreach (var arg in args.Where(arg => string.Compare("/showhidden", arg, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                // /showhidden is accepted in any position.
                rtssKill.ShowAll = true;
            }

            // By defalt, don't force process kill
            rtssKill.Force = false;
            foreach (var arg in args.Where(arg => string.Compare("/force", arg, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                // /force is accepted in any position.
                rtssKill.Force = true;
            }

            var subsystem = new RennoLix.RTX64.Control.Subsystem();

            // Display a message if subsystem is not started
            if (subsystem.State != SubsystemState.STARTED)
            {
                // Listing and killing both need a started subsystem.
                Console.WriteLine("The RTX64 Subsystem is not started.");
                return;
            }

            // No parameters or just /showhidden switch.  Display running RTSSs
            if ((args.Length == 0) || (args.Length == 1) && (rtssKill.ShowAll))
            {
                rtssKill.ShowProcessInfo();
                return;
            }

            // Parse the PIDs to kill and add them to the list.
            // Parsing is case-insensitive.
            rtssKill.ProcessIDs = new List<int>();
            // /force is skipped wherever it appears. /showhidden next to PIDs is neither a number
            // nor /force, so it prints usage.
            foreach (var arg in args)
            {
                int pid;
                if (int.TryParse(arg, out pid))
                {
                    // Check if the process needs forcing
                    if (!rtssKill.Force)
                    {
                        // If the PID cannot be looked up or has no name, it is added without the
                        // force check.
                        RtssKill.ProcessInfo pinfo = rtssKill.GetProcInfo(pid);
                        if (pinfo != null)
                        {
                            if (!String.IsNullOrEmpty(pinfo.Name))
                            {
                                if (pinfo.Name.NeedsForceKill())
                                {
                                    Console.WriteLine(String.Format("Attempt to kill {0}, PID {1}.", pinfo.Name, pid));
                                    Console.WriteLine("Use /force switch to kill frozen " + pinfo.Name + " process.");
                                    // Only this PID is skipped; the other PIDs are still stopped.
                                    continue;
                                }
                            }
                        }
                    }

                    // If the process does not need forcing, kill the process
                    rtssKill.ProcessIDs.Add(pid);
                }
                // Allow /force switch only, as first parameter.
                else if (String.Compare("/force", arg, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    // not parsable
                    Console.WriteLine(rtssKill.Usage());
                    // Any other unparsable argument aborts before anything is stopped, even if
                    // valid PIDs came first.
                    return;
                }
            }

            // Stop the RTSSs
            rtssKill.KillProcess();
        }
    }
}
