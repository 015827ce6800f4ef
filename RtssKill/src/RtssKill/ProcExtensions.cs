/*
 * Adds a string extension that reports whether a process name matches one of three fixed RTSS
 * names, ignoring case under the current culture. Processes with those names need an explicit
 * force before being killed.
 */
using System;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;

namespace RtssKill
{
    public static class ProcExtensions
    {
        
        private static readonly String[] forceKillprocs = {
            "rttcpip.rtss",
            "RTX64Nal.rtss",
            "RTX64TMAgent.rtss"
        };

        public static Boolean NeedsForceKill(this String process)
        {
            // Loop in fixed count.
            foreach (String name in forceKillprocs)
            {
                if (String.Compare(process, name, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
