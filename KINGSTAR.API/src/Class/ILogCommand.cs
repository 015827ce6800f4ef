/*
 * Describes a logging command that spans a set of channels: it reports a status, the trigger time
 * in both UTC and local time, and its progress as CurrentCycle out of TotalCycles. It can be
 * awaited or aborted through the same WaitAsync and Abort signatures that IKsCommand uses.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface ILogCommand
    {
        LogChannel[] Channels
        {
            get;
        }

        LogStatus Status
        {
            get;
        }

        DateTime TriggerUtcTime
        {
            get;
        }

        DateTime TriggerLocalTime
        {
            get;
        }

        int TotalCycles
        {
            get;
        }

        int CurrentCycle
        {
            get;
        }

        void Abort();

        Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout);

        Task WaitAsync();
    }
}
