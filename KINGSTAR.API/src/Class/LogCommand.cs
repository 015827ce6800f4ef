using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class {
    /// <summary>Class that contains the logged data and status of a log command.</summary>
    public class LogCommand : ILogCommand {

        /// <summary>
        /// Receives the command's PropertyChanged events; its Active, Busy, CommandAborted and
        /// InSyncLatch values drive Status, CurrentCycle and the sample copy.
        /// </summary>
        private KsCommand command;
        /// <summary>
        /// Slot 0 of this stream holds the 8-byte trigger timestamp; sample slots start at byte 8,
        /// one 8-byte slot per channel per cycle.
        /// </summary>
        private System.IO.Stream memory;
        /// <summary>
        /// Cycle index up to which samples were already copied into the channels; reset to 0 when
        /// the device index wraps.
        /// </summary>
        private int lastRead;
        /// <summary>
        /// Zero means continuous logging: only then are samples copied on every InSyncLatch change
        /// instead of once at Done.
        /// </summary>
        private int length;
        /// <summary>
        /// Tick amount added to the trigger times for each oldest point dropped, so the times keep
        /// matching the first point still kept.
        /// </summary>
        private int pointTick;

        /// <summary>List with the configuration every channel. This is an array of <see cref="LogChannel"/> that contains the channel configuration.</summary>
        public LogChannel[] Channels { get; private set; }
        /// <summary>A <see cref="LogStatus"/> value that indicates the Log command status.</summary>
        public LogStatus Status {
            // Order matters: Active is checked before Busy, so a command reporting both counts as
            // Logging, not as waiting for the trigger.
            get {
                if (command.Active) {
                    return LogStatus.Logging;
                }
                else if (command.Busy) {
                    return LogStatus.WaitingForTrigger;
                }
                else if (command.CommandAborted) {
                    return LogStatus.Aborted;
                }
                else if (_run.Task.IsCompleted) {
                    return LogStatus.Done;
                }
                else {
                    // Reached when the command has stopped but the samples are not copied yet, so
                    // callers keep seeing Logging until the data is in.
                    return LogStatus.Logging;
                }
            }
        }
        /// <summary>The time the trigger occurred, in UTC.</summary>
        public DateTime TriggerUtcTime { get; private set; }
        /// <summary>The time the trigger occurred.</summary>
        public DateTime TriggerLocalTime { get; private set; }
        /// <summary>The total number of cycles set when the log command started.</summary>
        public int TotalCycles { get; private set; }
        /// <summary>The number of cycles recorded from the trigger. If this number reaches the TotalCycles, the log stops.</summary>
        public int CurrentCycle {
            get {
                return command.InSyncLatch;
            }
        }

        /// <summary>
        /// Completed with false only when the Done handler ends; both WaitAsync overloads await it
        /// so that data is copied before they return.
        /// </summary>
        internal TaskCompletionSource<object> _run = new TaskCompletionSource<object>();
        internal LogCommand(KsCommand cmd, System.IO.Stream mem, KsLogChannel[] chan, int totalcycles, int len, int cycleTick = 50) {
            command = cmd;
            memory = mem;
            // Copies each channel configuration so later changes to the caller's array do not
            // touch this log.
            Channels = new LogChannel[chan.Length];
            lastRead = 0;
            pointTick = cycleTick;
            for (int i = 0; i < chan.Length; i++) {
                Channels[i] = new LogChannel(new KsLogChannel() {
                    DataType = chan[i].DataType,
                    Index = chan[i].Index,
                    Offset = chan[i].Offset,
                    Source = chan[i].Source,
                    Variable = chan[i].Variable
                });
            }
            TotalCycles = totalcycles;
            length = len;
            // If the trigger already fired before this object existed, the PropertyChanged event
            // for Active was missed, so the timestamp is read here.
            if (command.Active) {
                memory.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] buffer = new byte[8];
                memory.Read(buffer, 0, 8);
                // The added constant moves the raw 8-byte count into .NET DateTime ticks; a raw
                // value of 0 gives new DateTime(504911232000000000).
                Int64 timestamp = BitConverter.ToInt64(buffer, 0) + 504911232000000000L;
                TriggerUtcTime = new DateTime(timestamp);
                // Uses the current UTC offset rather than the offset at trigger time, so the local
                // time can be off by an hour across a DST change.
                TriggerLocalTime = new DateTime(timestamp + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);
            }

            // Subscribed last so that no handler runs before Channels, length and TotalCycles are
            // set.
            command.PropertyChanged += Command_PropertyChanged;
        }

        private void Command_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(command.Active) && command.Active) {
                memory.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] buffer = new byte[8];
                memory.Read(buffer, 0, 8);
                Int64 timestamp = BitConverter.ToInt64(buffer, 0) + 504911232000000000L;
                TriggerUtcTime = new DateTime(timestamp);
                TriggerLocalTime = new DateTime(timestamp + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);
            }
            if (e.PropertyName == nameof(command.Done) && command.Done) {
                foreach (LogChannel ch in Channels) {
                    if (ch._pointsData == null) {
                        ch._pointsData = new List<byte[]>();
                    }
                }
                // The first 4 bytes of the status value hold the recorded cycle count. Example:
                // with 3 channels, cycle 2 channel 1 sits at (3*2+1+1)*8 = 64.
                for (int i = lastRead; i < BitConverter.ToInt32(command._status.Value, 0); i++) {
                    for (int c = 0; c < Channels.Length; c++) {
                        memory.Seek((Channels.Length * i + c + 1) * 8, System.IO.SeekOrigin.Begin);
                        Channels[c]._pointsData.Add(new byte[8]);
                        memory.Read(Channels[c]._pointsData[Channels[c]._pointsData.Count - 1], 0, 8);
                    }
                }
                // TrySetResult is used so that a second Done notification does not throw.
                _run.TrySetResult(false);
            }

            if (e.PropertyName == nameof(command.InSyncLatch)) {
                // Only in continuous mode (length 0) and once at least one cycle was recorded;
                // otherwise samples are taken once at Done.
                if (BitConverter.ToInt32(command._status.Value, 0) > 0 && length == 0) {
                    foreach (LogChannel ch in Channels) {
                        if (ch._pointsData == null) {
                            ch._pointsData = new List<byte[]>();
                        }
                    }
                    // InSyncLatch below lastRead means the device ring buffer wrapped, so the tail
                    // from lastRead up to MaxCycles is read first.
                    if (command.InSyncLatch < lastRead) {
                        for (int i = lastRead; i < MaxCycles; i++) {
                            // The channels are capped at MaxCycles points; the oldest point of
                            // every channel is dropped together, so all lists stay the same
                            // length.
                            if (Channels[0]._pointsData.Count >= MaxCycles) {
                                for (int c = 0; c < Channels.Length; c++) {
                                    Channels[c]._pointsData.RemoveAt(0);
                                }
                                TriggerUtcTime = TriggerUtcTime.AddTicks((Int64)pointTick);
                                TriggerLocalTime = TriggerLocalTime.AddTicks((Int64)pointTick);
                            }
                            for (int c = 0; c < Channels.Length; c++) {
                                memory.Seek((Channels.Length * i + c + 1) * 8, System.IO.SeekOrigin.Begin);
                                Channels[c]._pointsData.Add(new byte[8]);
                                memory.Read(Channels[c]._pointsData[Channels[c]._pointsData.Count - 1], 0, 8);
                            }
                        }
                        lastRead = 0;
                    }
                    // Reads the new cycles in [lastRead, InSyncLatch) with the same layout as the
                    // Done path.
                    for (int i = lastRead; i < command.InSyncLatch; i++) {
                        if (Channels[0]._pointsData.Count >= MaxCycles) {
                            for (int c = 0; c < Channels.Length; c++) {
                                Channels[c]._pointsData.RemoveAt(0);
                            }
                            TriggerUtcTime = TriggerUtcTime.AddTicks((Int64)pointTick);
                            TriggerLocalTime = TriggerLocalTime.AddTicks((Int64)pointTick);
                        }
                        for (int c = 0; c < Channels.Length; c++) {
                            memory.Seek((Channels.Length * i + c + 1) * 8, System.IO.SeekOrigin.Begin);
                            Channels[c]._pointsData.Add(new byte[8]);
                            memory.Read(Channels[c]._pointsData[Channels[c]._pointsData.Count - 1], 0, 8);
                        }
                    }
                    lastRead = command.InSyncLatch;
                }
            }
        }

        /// <summary>Aborts the log command.</summary>
        public void Abort() {
            command.Abort();
        }
        /// <summary>Blocks the current thread utntil the current command completes or the specified time-out expires, then waits for all the remaining data to be collected.<para>Note: every command has a maximum execution time of 1 minute (60000ms). The command will block the current thread for this amount of time by default, or until the command finishes.</para></summary>
        /// <param name="millisecondsTimeout">The time-out value, in milliseconds. If you specify <see cref="System.Threading.Timeout.Infinite"/>, the method becomes equivalent to <see cref="WaitAsync()"/></param>
        /// <param name="abortOnTimeout">If true abort the current command in case of timeout.</param>
        public async Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout) {
            // The command finishing does not mean the samples are copied, so _run is awaited as
            // well.
            await command.WaitAsync(millisecondsTimeout, abortOnTimeout);
            await _run.Task;
        }
        /// <summary>Specifies the maximum number of cycles that can be record. The default value is 6000000.</summary>
        public static int MaxCycles = 6000000;
        /// <summary>Specifies the maximum number of channels that can be record. The default value is 8.</summary>
        public static int MaxChannels = 8;

        /// <summary>Blocks the current thread until the current command completes or the specified time-out expires, then waits for all the remaining data to be collected.<para>Note: every command has a maximum execution time of 1 minute (60000ms). The command will block the current thread for this amount of time, or until the command finishes.</para></summary>
        public async Task WaitAsync() {
            // Same two steps as the timed overload, using the command's default time-out.
            await command.WaitAsync();
            await _run.Task;
        }
    }
}
