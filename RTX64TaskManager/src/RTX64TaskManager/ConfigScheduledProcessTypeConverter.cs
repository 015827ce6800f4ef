using RennoLix.RTX64.Config;

namespace RTX64TaskManager
{
    /// <summary>
    /// Builds the bound row of a scheduled task from the subsystem's entry.
    /// </summary>
    internal static class ConfigScheduledProcessTypeConverter
    {
        /// <summary>
        /// BaseProcess is set first, so the setters below find the entry's own values and write
        /// nothing back to it.
        /// </summary>
        public static ConfigScheduledProcess ToConfigScheduledProcess(IConfigScheduledProcess process, uint order)
        {
            var scheduledProcess = new ConfigScheduledProcess { BaseProcess = process, OrderId = order };
            scheduledProcess.FileName = process.FileName;
            scheduledProcess.Parameters = process.Parameters;
            scheduledProcess.MSpaceInitialSize = process.MSpaceInitialSize;
            scheduledProcess.MSpaceExpandSize = process.MSpaceExpandSize;
            scheduledProcess.IdealProcessor = process.IdealProcessor;
            scheduledProcess.AffinityMask = process.AffinityMask;
            scheduledProcess.ProcessID = process.ProcessID;
            return scheduledProcess;
        }
    }
}
