/*
 * Lists the processor affinity values offered for a subsystem: 0 first, then each processor index
 * that follows the Windows processors.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.RTX64.Config;
    using System;
    using System.Collections.Generic;

    public static class AffinityHelper
    {
        public static IEnumerable<int> GetValidAffinityValues(Subsystem subsystem)
        {
            UInt32 windowsProcessors = 0;
            UInt32 rtssProcessorsRequested = 0;

            // If either read throws, both counts stay 0, and the only value yielded is 0.
            try
            {
                windowsProcessors = subsystem.WindowsProcessors;
                rtssProcessorsRequested = subsystem.RtssProcessorsRequested;
            }
            catch (Exception)
            {
            }

            yield return 0;

            // For example, 2 Windows processors and 2 requested give the values 0, 2 and 3.
            for (int i = (int)windowsProcessors; i < windowsProcessors + rtssProcessorsRequested; i++)
            {
                yield return i;
            }
        }
  }
}
