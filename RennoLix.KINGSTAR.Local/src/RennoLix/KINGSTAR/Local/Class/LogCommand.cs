/*
 * Wraps a running log command and copies its sampled values out of a shared stream into
 * per-channel point lists. The stream begins with an 8-byte trigger timestamp, followed by one
 * 8-byte record per channel for each cycle. Property-change events from the command drive all
 * reading: "Active" reads the trigger time, "InSyncLatch" copies newly written cycles when length
 * is zero, and "Done" copies the remaining cycles and completes _run. WaitAsync waits first on the
 * command and then on _run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Class
{
    public class LogCommand : ILogCommand
    {
        /// <summary>
        /// Upper bound on points kept per channel and the cycle count at which the reader wraps
        /// back to the start of the stream.
        /// </summary>
        public static int MaxCycles = 6000000;
        public static int MaxChannels = 8;
        private KsCommand command;
        private Stream memory;
        /// <summary>
        /// Completed only by the "Done" branch of Command_PropertyChanged, after the final cycles
        /// have been copied.
        /// </summary>
        internal TaskCompletionSource<object> _run = new TaskCompletionSource<object>();
        public LogChannel[] Channels { get; private set; }
        private int lastRead;
        /// <summary>
        /// Checks run in order: Active means Logging, then Busy means WaitingForTrigger, then
        /// Aborted, then Done once _run has completed; anything else falls back to Logging.
        /// </summary>
        public LogStatus Status
        {
            get
            {
                if (command.Active) return LogStatus.Logging;

                if (command.Busy) return LogStatus.WaitingForTrigger;

                if (command.CommandAborted) return LogStatus.Aborted;

                if (_run.Task.IsCompleted) return LogStatus.Done;

                return LogStatus.Logging;
            }
        }

        public DateTime TriggerUtcTime { get; private set; }
        public DateTime TriggerLocalTime { get; private set; }

        public int TotalCycles { get; private set; }
        public int CurrentCycle
        {
            get
            {
                return command.InSyncLatch;
            }
        }

        /// <summary>
        /// When nonzero, "InSyncLatch" events copy nothing, so points arrive only when the command
        /// reports Done.
        /// </summary>
        int length;
        /// <summary>
        /// Ticks added to both trigger times for each oldest point dropped, so the times keep
        /// matching the first kept point.
        /// </summary>
        int pointTick;

        internal LogCommand(KsCommand cmd, Stream mem, KsLogChannel[] chan, int totalcycles, int len, int cycleTick = 50)
        {
            command = cmd;
            memory = mem;
            Channels = new LogChannel[chan.Length];
            lastRead = 0;
            pointTick = cycleTick;

            for (int i = 0; i < chan.Length; i++)
            {
                // Each channel gets its own copy of the descriptor's fields.
                Channels[i] = new LogChannel(new KsLogChannel()
                {
                    DataType = chan[i].DataType,
                    Index = chan[i].Index,
                    Offset = chan[i].Offset,
                    Source = chan[i].Source,
                    Variable = chan[i].Variable
                });
            }

            TotalCycles = totalcycles;
            length = len;

            // The command may already be active when this is built, and then no "Active" change
            // event arrives to read the trigger time.
            if (command.Active)
            {
                memory.Seek(0, SeekOrigin.Begin);
                byte[] buffer = new byte[8];
                memory.Read(buffer, 0, 8);
                // The first 8 bytes are a tick count; a fixed offset is added to it before it is
                // used as DateTime ticks.
                long longdate = BitConverter.ToInt64(buffer, 0) + 504911232000000000;
                try
                {
                    TriggerUtcTime = new DateTime(longdate);
                    // Uses the local UTC offset at the time of reading, not the offset in force at
                    // the trigger.
                    TriggerLocalTime = new DateTime(longdate + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);
                }
                catch
                {
                    // An out-of-range tick value makes the DateTime constructor throw, so the
                    // current time is used instead.
                    TriggerUtcTime = DateTime.UtcNow;
                    TriggerLocalTime = DateTime.Now;
                }
            }
            command.PropertyChanged += Command_PropertyChanged;
        }

        private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active" && command.Active)
            {
                memory.Seek(0, SeekOrigin.Begin);
                byte[] buffer = new byte[8];
                memory.Read(buffer, 0, 8);
                long longdate = BitConverter.ToInt64(buffer, 0) + 504911232000000000;
                try
                {
                    TriggerUtcTime = new DateTime(longdate);
                    TriggerLocalTime = new DateTime(longdate + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);
                }
                catch
                {
                    TriggerUtcTime = DateTime.UtcNow;
                    TriggerLocalTime = DateTime.Now;
                }
            }
            if (e.PropertyName == "Done" && command.Done)
            {
                foreach (var channel in Channels)
                {
                    // Lists are created lazily here, since the InSyncLatch branch may never have
                    // run.
                    if (channel._pointsData == null) channel._pointsData = new List<byte[]>();
                }
                // The first 4 bytes of the status value give the number of cycles written; copying
                // resumes from lastRead.
                for (int i = lastRead; i < BitConverter.ToInt32(command._status.Value, 0); i++)
                {
                    for (int p = 0; p < Channels.Length; p++)
                    {
                        // Cycle i of channel p sits at (Channels.Length * i + p + 1) * 8 bytes;
                        // with 2 channels, i = 3 and p = 1 this is (6 + 1 + 1) * 8 = 64, and the
                        // +1 skips the timestamp.
                        memory.Seek((Channels.Length * i + p + 1) * 8, SeekOrigin.Begin);
                        Channels[p]._pointsData.Add(new byte[8]);
                        memory.Read(Channels[p]._pointsData[Channels[p]._pointsData.Count - 1], 0, 8);
                    }
                }
                _run.TrySetResult(false);
            }
            // Only runs once the status reports at least one written cycle.
            if (e.PropertyName == "InSyncLatch" && BitConverter.ToInt32(command._status.Value, 0) > 0)
            {
                if (length == 0)
                {
                    foreach (var channel in Channels)
                    {
                        if (channel._pointsData == null) channel._pointsData = new List<byte[]>();
                    }
                    // A latch below lastRead means writing has wrapped, so cycles from lastRead up
                    // to MaxCycles are copied before restarting at 0.
                    if (command.InSyncLatch < lastRead)
                    {
                        for (int i = lastRead; i < MaxCycles; i++)
                        {
                            // With MaxCycles = 6000000, the 6000001st point first removes index 0
                            // from every channel, so all lists stay the same length.
                            if (Channels[0]._pointsData.Count >= MaxCycles)
                            {
                                for (int p = 0; p < Channels.Length; p++)
                                {
                                    Channels[p]._pointsData.RemoveAt(0);
                                }
                                TriggerUtcTime = TriggerUtcTime.AddTicks(pointTick);
                                TriggerLocalTime = TriggerLocalTime.AddTicks(pointTick);
                            }
                            for (int p = 0; p < Channels.Length; p++)
                            {
                                memory.Seek((Channels.Length * i + p + 1) * 8, SeekOrigin.Begin);
                                Channels[p]._pointsData.Add(new byte[8]);
                                memory.Read(Channels[p]._pointsData[Channels[p]._pointsData.Count - 1], 0, 8);
                            }
                        }
                        lastRead = 0;
                    }
                    for (int i = lastRead; i < command.InSyncLatch; i++)
                    {
                        if (Channels[0]._pointsData.Count >= MaxCycles)
                        {
                            for (int p = 0; p < Channels.Length; p++)
                            {
                                Channels[p]._pointsData.RemoveAt(0);
                            }
                            TriggerUtcTime = TriggerUtcTime.AddTicks(pointTick);
                            TriggerLocalTime = TriggerLocalTime.AddTicks(pointTick);
                        }
                        for (int p = 0; p < Channels.Length; p++)
                        {
                            memory.Seek((Channels.Length * i + p + 1) * 8, SeekOrigin.Begin);
                            Channels[p]._pointsData.Add(new byte[8]);
                            memory.Read(Channels[p]._pointsData[Channels[p]._pointsData.Count - 1], 0, 8);
                        }
                    }
                    // The next event resumes from this cycle, so no cycle is copied twice.
                    lastRead = command.InSyncLatch;
                }
            }
        }
        
        public void Abort()
        {
            command.Abort();
        }

        public async Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout)
        {
            // After the command itself finishes, this also waits on _run, which completes only
            // once the Done branch has copied the data.
            await command.WaitAsync(millisecondsTimeout, abortOnTimeout);
            await _run.Task;
        }
        
        public async Task WaitAsync()
        {
            await command.WaitAsync();
            await _run.Task;
        }
    }
}
