// Stands in for the EtherCAT runtime's data log (Log, StopLog, the log's command status and its memory KSLogSpace[_N],
// which 004's and 013's LogCommand and 017's ReadLogData read). A log records up to 8 channels every cycle of the
// bus: the values of its axes, the bytes of its IO images, the values of user variables (by their id as the
// channel's handle), and the states of the bus and its slaves. An axis's set
// values (interpolation position, velocity, acceleration) are its profile's at that cycle's time; the drive's actual
// values (position, second encoder, velocity) are the set values of two cycles before (a set point goes out in one
// cycle, the drive reports where it stands in the next), the following error is the set position less the actual
// one, and the torque (set and actual, in per mille of the rated torque; the current follows it) is what the
// motion takes: one per mille for each 1000 units/s of velocity (friction) and each 1000 units/s² of acceleration. It waits for its trigger (the trigger
// channel above or below the trigger value, or its magnitude), then records Duration / cycle time cycles, or without a
// duration keeps recording into a ring of 6,000,000 cycles until it is stopped. The memory holds the trigger time at 0
// (100 ns ticks since 1601) and cycle i's value of channel p at (channels * i + p + 1) * 8, in the channel's data type.
// The log's status has the handle 6: busy until done or stopped, active once triggered, the cycles recorded as its
// value length and the ring position as its in-sync latch.
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class LogChannel
    {
        public KsLogSource Source;
        public int Index, Variable, Offset;
        public KsLogDataType DataType;
    }

    internal class DataLog
    {
        public const int MaxCycles = 6000000, MaxChannels = 8;
        public const ulong Handle = 6;

        public Command Command;
        public LogChannel[] Channels;
        public int TriggerChannel;
        public double TriggerValue;
        public KsLogTriggerType TriggerType;
        public long Total, Recorded;
        public double Next;
    }

    internal partial class Bus
    {
        private const long TicksTo1601 = 504911232000000000;
        public Stream LogMemory;
        private DataLog _log;

        /// <summary>Starts a log (stopping the one before it); its status is answered with the cycles it will record.</summary>
        public Command Log(LogChannel[] channels, int triggerChannel, double triggerValue, KsLogTriggerType triggerType, double duration, out long total)
        {
            total = duration > 0 ? (long)Math.Round(duration / CycleTime) : DataLog.MaxCycles;
            bool known = Array.TrueForAll(channels, c =>
                c.Source == KsLogSource.logAxis ? AxisAt(c.Index) != null
                : c.Source == KsLogSource.logInput || c.Source == KsLogSource.logOutput ? IoAt(c.Index) != null
                : c.Source == KsLogSource.logUser ? VariableOf(c) != null
                : c.Source != KsLogSource.logSlave || SlaveAt(c.Index) != null);
            if (channels.Length == 0 || channels.Length > DataLog.MaxChannels || duration < 0 || total > DataLog.MaxCycles || !known
                || triggerType != KsLogTriggerType.logImmediately && (triggerChannel < 0 || triggerChannel >= channels.Length))
                return Immediate(KsError.errWrongParameter);
            if (_log != null)
                Abort(DataLog.Handle);
            var command = new Command { Handle = DataLog.Handle, Due = long.MaxValue };
            _commands[DataLog.Handle] = command;
            _log = new DataLog
            {
                Command = command, Channels = channels, TriggerChannel = triggerChannel, TriggerValue = triggerValue, TriggerType = triggerType,
                Total = duration > 0 ? total : long.MaxValue, Next = Seconds,
            };
            Record(Seconds);
            return command;
        }

        /// <summary>Records the cycles of the running log up to the time t.</summary>
        private void Record(double t)
        {
            DataLog log = _log;
            if (log == null || LogMemory == null)
                return;
            for (int n = 0; log.Command.Busy && log.Next <= t && n < 100000; n++, log.Next += CycleTime)
            {
                if (!log.Command.Active)
                {
                    if (!Triggered(log, log.Next))
                        continue;
                    log.Command.Active = true;
                    LogMemory.Seek(0, SeekOrigin.Begin);
                    LogMemory.Write(BitConverter.GetBytes((DateTime.UtcNow - TimeSpan.FromSeconds(Seconds - log.Next)).Ticks - TicksTo1601), 0, 8);
                }
                long slot = log.Recorded % DataLog.MaxCycles;
                for (int p = 0; p < log.Channels.Length; p++)
                {
                    LogMemory.Seek((log.Channels.Length * slot + p + 1) * 8, SeekOrigin.Begin);
                    LogMemory.Write(Value(log.Channels[p], log.Next), 0, 8);
                }
                log.Recorded++;
                log.Command.ValueLength = (int)Math.Min(log.Recorded, DataLog.MaxCycles);
                log.Command.InSyncLatch = (int)(log.Recorded % DataLog.MaxCycles);
                if (log.Recorded >= log.Total)
                {
                    log.Command.Done = true;
                    log.Command.Active = false;
                }
            }
        }

        private bool Triggered(DataLog log, double t)
        {
            if (log.TriggerType == KsLogTriggerType.logImmediately)
                return true;
            LogChannel channel = log.Channels[log.TriggerChannel];
            double value = Decode(Value(channel, t), TypeOf(channel));
            switch (log.TriggerType)
            {
                case KsLogTriggerType.logAboveLimit: return value > log.TriggerValue;
                case KsLogTriggerType.logBelowLimit: return value < log.TriggerValue;
                case KsLogTriggerType.logAboveAbs: return Math.Abs(value) > log.TriggerValue;
                default: return Math.Abs(value) < log.TriggerValue;
            }
        }

        /// <summary>An axis variable is recorded as a double; other channels in their data type.</summary>
        private static KsLogDataType TypeOf(LogChannel channel) =>
            channel.Source == KsLogSource.logAxis ? KsLogDataType.logDouble : channel.DataType;

        /// <summary>A channel's value at the time t, as 8 bytes in its recorded type.</summary>
        private byte[] Value(LogChannel channel, double t)
        {
            if (channel.Source == KsLogSource.logUser)
                return UserValue(channel);
            byte[] bytes = new byte[8];
            if (channel.Source == KsLogSource.logInput || channel.Source == KsLogSource.logOutput)
            {
                Slave module = IoAt(channel.Index);
                byte[] image = channel.Source == KsLogSource.logInput ? module.Inputs : module.Outputs;
                if (channel.DataType == KsLogDataType.logBool)
                    bytes[0] = (byte)(channel.Offset >= 0 && channel.Offset / 8 < image.Length ? image[channel.Offset / 8] >> (channel.Offset % 8) & 1 : 0);
                else if (channel.Offset >= 0 && channel.Offset < image.Length)
                    Array.Copy(image, channel.Offset, bytes, 0, Math.Min(Size(channel.DataType), image.Length - channel.Offset));
                return bytes;
            }
            double value = 0;
            if (channel.Source == KsLogSource.logAxis)
            {
                Axis axis = AxisAt(channel.Index);
                double actual = t - 2 * CycleTime;
                Func<double, double> torque = at => TorqueOf(axis, at);
                switch ((KsLogVariable)channel.Variable)
                {
                    case KsLogVariable.logActualPosition:
                    case KsLogVariable.logSecondEncoder:
                        value = axis.Position(actual);
                        break;
                    case KsLogVariable.logInterpolationPosition:
                        value = axis.Position(t);
                        break;
                    case KsLogVariable.logActualVelocity:
                        value = axis.Velocity(actual);
                        break;
                    case KsLogVariable.logInterpolationVelocity:
                        value = axis.Velocity(t);
                        break;
                    case KsLogVariable.logInterpolationAcceleration:
                        value = axis.Acceleration(t);
                        break;
                    case KsLogVariable.logFollowingError:
                        value = axis.Position(t) - axis.Position(actual);
                        break;
                    case KsLogVariable.logInterpolationTorque:
                        value = torque(t);
                        break;
                    case KsLogVariable.logActualTorque:
                    case KsLogVariable.logActualCurrent:
                        value = torque(actual);
                        break;
                }
            }
            else if (channel.Source == KsLogSource.logEthercat)
                value = (int)State;
            else if (channel.Source == KsLogSource.logSlave)
                value = (int)SlaveAt(channel.Index).State;
            return Encode(value, TypeOf(channel));
        }

        private static int Size(KsLogDataType type) =>
            type == KsLogDataType.logBool || type == KsLogDataType.logByte || type == KsLogDataType.logSInt ? 1
            : type == KsLogDataType.logWord || type == KsLogDataType.logInt ? 2
            : type == KsLogDataType.logDWord || type == KsLogDataType.logDInt || type == KsLogDataType.logFloat ? 4 : 8;

        private static byte[] Encode(double value, KsLogDataType type)
        {
            byte[] bytes;
            switch (type)
            {
                case KsLogDataType.logBool: bytes = new[] { (byte)(value != 0 ? 1 : 0) }; break;
                case KsLogDataType.logByte: bytes = new[] { (byte)value }; break;
                case KsLogDataType.logSInt: bytes = new[] { unchecked((byte)(sbyte)value) }; break;
                case KsLogDataType.logWord: bytes = BitConverter.GetBytes((ushort)value); break;
                case KsLogDataType.logInt: bytes = BitConverter.GetBytes((short)value); break;
                case KsLogDataType.logDWord: bytes = BitConverter.GetBytes((uint)value); break;
                case KsLogDataType.logDInt: bytes = BitConverter.GetBytes((int)value); break;
                case KsLogDataType.logFloat: bytes = BitConverter.GetBytes((float)value); break;
                case KsLogDataType.logLWord: bytes = BitConverter.GetBytes((ulong)value); break;
                case KsLogDataType.logLInt: bytes = BitConverter.GetBytes((long)value); break;
                default: bytes = BitConverter.GetBytes(value); break;
            }
            Array.Resize(ref bytes, 8);
            return bytes;
        }

        private static double Decode(byte[] bytes, KsLogDataType type)
        {
            switch (type)
            {
                case KsLogDataType.logBool:
                case KsLogDataType.logByte: return bytes[0];
                case KsLogDataType.logSInt: return (sbyte)bytes[0];
                case KsLogDataType.logWord: return BitConverter.ToUInt16(bytes, 0);
                case KsLogDataType.logInt: return BitConverter.ToInt16(bytes, 0);
                case KsLogDataType.logDWord: return BitConverter.ToUInt32(bytes, 0);
                case KsLogDataType.logDInt: return BitConverter.ToInt32(bytes, 0);
                case KsLogDataType.logFloat: return BitConverter.ToSingle(bytes, 0);
                case KsLogDataType.logLWord: return BitConverter.ToUInt64(bytes, 0);
                case KsLogDataType.logLInt: return BitConverter.ToInt64(bytes, 0);
                default: return BitConverter.ToDouble(bytes, 0);
            }
        }
    }

    internal partial class K4Link
    {
        /// <summary>
        /// Log: the channel count, trigger channel, trigger value, trigger type and duration from 8, the channels
        /// from word 23 (source, index, variable, offset, data type, a word each); the status at 36.
        /// </summary>
        private KsError Log(Frame f)
        {
            var channels = new LogChannel[Math.Max(0, f.Int())];
            int triggerChannel = f.Int();
            double triggerValue = f.Double();
            var triggerType = (KsLogTriggerType)f.Int();
            double duration = f.Double();
            if (channels.Length > DataLog.MaxChannels)
                return KsError.errWrongParameter;
            if (_bus.LogMemory == null)
                _bus.LogMemory = new RTSharedMemory(((long)DataLog.MaxCycles * DataLog.MaxChannels + 1) * 8, "KSLogSpace" + _suffix);
            f.At = 23 * 4;
            for (int i = 0; i < channels.Length; i++)
                channels[i] = new LogChannel { Source = (KsLogSource)f.Int(), Index = f.Int(), Variable = f.Int(), Offset = f.Int(), DataType = (KsLogDataType)f.Int() };
            Command log = _bus.Log(channels, triggerChannel, triggerValue, triggerType, duration, out long total);
            f.At = 36;
            var reply = new Command { Handle = log.Handle, Done = log.Done, Active = log.Active, Error = log.Error, ValueLength = (int)total };
            f.Put(reply);
            return KsError.errNoError;
        }
    }
}
