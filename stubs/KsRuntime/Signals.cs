// Stands in for the EtherCAT runtime's signal functions that 020's Axis, Group and Trigger and 013's touch probe
// block send: touch probes, digital cam switches, cyclic switches and triggers, looked at every cycle.
// - A touch probe watches an IO module's input bit (an axis's own probe inputs are not simulated): at the edge it
//   waits for (rising, or falling when Edge is set), inside the window when one is asked, it records the axis's
//   position as the command's value and is done.
// - A digital cam switch writes each track's IO output bit while the axis stands inside one of the track's enabled
//   switches (from its first to its last on position, in the switch's direction: positive, negative or either), or,
//   in time mode, for the switch's duration after the axis passed its first on position; it runs until aborted, by
//   the handle its axis's alias gives (0x04000000_00000000 + alias * 2^32 + 1005).
// - A cyclic switch writes its IO output bit on for the duration (a distance or a time) at each interval (a distance
//   from the start position, or a time from the command) until aborted.
// - A trigger (SetTrigger, GetTrigger, GetTriggers) compares a source with its value: the time since the wait began
//   (in seconds), an IO module's input or output (its bit, or the value at the offset in its data type) or an axis
//   variable (as the data log records it). A wait for a trigger is a motion command of an axis or a group that stands
//   and is done when the trigger holds, so that the commands buffered after it start then.
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        private readonly List<(Command Command, Func<double, bool> Look)> _signals = new List<(Command, Func<double, bool>)>();
        public readonly List<McTriggerSource> Triggers = new List<McTriggerSource>();

        /// <summary>Lets each running probe and switch look at the cycle's time; a look that ends its command drops it.</summary>
        private void AdvanceSignals(double t)
        {
            foreach ((Command command, Func<double, bool> look) in _signals.ToList())
                if (!command.Busy || look(t))
                    _signals.RemoveAll(s => s.Command == command);
        }

        private static bool Bit(byte[] image, int bit) => bit >= 0 && bit / 8 < image.Length && (image[bit / 8] >> (bit % 8) & 1) == 1;

        /// <summary>Sets an IO module's output bit, as WriteOutputBit does.</summary>
        private void Output(McOutput output, bool on)
        {
            uint value = on ? 1u : 0u;
            Io(output.Index, 0, 0, output.Offset, ref value);
        }

        /// <summary>The answer to an output that the switches cannot write: an axis's, or a bit outside the module's outputs.</summary>
        private KsError CheckOutput(McOutput output)
        {
            Slave module = IoAt(output.Index);
            return output.Axis ? KsError.errFeatureUnavailable
                : module == null || output.Offset < 0 || output.Offset >= module.Outputs.Length * 8 ? KsError.errWrongParameter : KsError.errNoError;
        }

        private Command Watch(Command command, Func<double, bool> look)
        {
            command.Active = true;
            _signals.Add((command, look));
            return command;
        }

        public Command TouchProbe(Axis axis, McProbeTrigger trigger, bool windowOnly, double first, double last)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (StateOf(axis) == AxisState.axisOffline)
                return Immediate(KsError.errWrongAxisState);
            if (trigger.AxisSwitch)
                return Immediate(KsError.errFeatureUnavailable);
            Slave module = IoAt(trigger.Index);
            if (module == null || trigger.Offset < 0 || trigger.Offset >= module.Inputs.Length * 8)
                return Immediate(KsError.errWrongParameter);
            Command command = Register();
            bool seen = Bit(module.Inputs, trigger.Offset);
            return Watch(command, t =>
            {
                bool level = Bit(module.Inputs, trigger.Offset), edge = level != seen && level != trigger.Edge;
                seen = level;
                double position = axis.Position(t);
                if (!edge || windowOnly && (position < first || position > last))
                    return false;
                command.Value = BitConverter.GetBytes(position);
                command.ValueLength = 8;
                command.Done = true;
                command.Active = false;
                return true;
            });
        }

        public Command CamSwitch(Axis axis, McCamSwitch[] switches, McOutput[] outputs, uint enableMask)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            KsError error = StateOf(axis) == AxisState.axisOffline ? KsError.errWrongAxisState
                : outputs.Select(CheckOutput).FirstOrDefault(e => e != KsError.errNoError);
            if (error != KsError.errNoError)
                return Immediate(error);
            ulong handle = 0x0400000000000000UL + (ulong)axis.Slave.Alias * 0x100000000UL + 1005UL;
            Abort(handle);
            var command = new Command { Handle = handle, Due = long.MaxValue };
            _commands[handle] = command;
            // One switch or sixteen: the mask is a flag for all of them; otherwise a bit each.
            Func<int, bool> enabled = i => switches.Length == 1 || switches.Length == 16 ? enableMask != 0 : i < 32 && (enableMask >> i & 1) == 1;
            double[] onSince = switches.Select(_ => double.NegativeInfinity).ToArray();
            double before = axis.Position(Seconds);
            return Watch(command, t =>
            {
                double x = axis.Position(t), v = axis.Velocity(t);
                for (int track = 0; track < outputs.Length; track++)
                {
                    bool on = false;
                    for (int i = 0; i < switches.Length; i++)
                    {
                        McCamSwitch s = switches[i];
                        bool direction = s.AxisDirection == (int)McDirection.mcPositiveDirection ? v >= 0 : s.AxisDirection != (int)McDirection.mcNegativeDirection || v <= 0;
                        if (s.CamSwitchMode == (int)McCamSwitchMode.camTime && (before - s.FirstOnPosition) * (x - s.FirstOnPosition) <= 0 && before != x)
                            onSince[i] = t;
                        if (s.TrackNumber == track && enabled(i) && direction)
                            on |= s.CamSwitchMode == (int)McCamSwitchMode.camTime ? t - onSince[i] < s.Duration : x >= s.FirstOnPosition && x <= s.LastOnPosition;
                    }
                    Output(outputs[track], on);
                }
                before = x;
                return false;
            });
        }

        public Command CyclicSwitch(Axis axis, McOutput output, double start, McLengthType intervalType, double interval, McLengthType durationType, double duration)
        {
            if (axis == null || interval <= 0)
                return Immediate(KsError.errWrongParameter);
            KsError error = StateOf(axis) == AxisState.axisOffline ? KsError.errWrongAxisState : CheckOutput(output);
            if (error != KsError.errNoError)
                return Immediate(error);
            double began = Seconds, crossedAt = double.NegativeInfinity;
            long passed = long.MinValue;
            return Watch(Register(), t =>
            {
                bool on;
                if (intervalType == McLengthType.mcTime)
                    on = (t - began) % interval < duration;
                else
                {
                    double x = axis.Position(t) - start;
                    long k = (long)Math.Floor(x / interval);
                    if (k != passed)
                    {
                        passed = k;
                        crossedAt = t;
                    }
                    on = x >= 0 && (durationType == McLengthType.mcTime ? t - crossedAt < duration : x - k * interval < duration);
                }
                Output(output, on);
                return false;
            });
        }

        public KsError SetTrigger(int index, McTriggerSource source)
        {
            if (index < 0 || index >= 256)
                return KsError.errWrongParameter;
            if (source.SourceType != McTriggerSourceType.triggerTime && source.SourceType != McTriggerSourceType.triggerIoInput
                && source.SourceType != McTriggerSourceType.triggerIoOutput && source.SourceType != McTriggerSourceType.triggerAxis)
                return KsError.errFeatureUnavailable;
            while (Triggers.Count <= index)
                Triggers.Add(new McTriggerSource());
            Triggers[index] = source;
            return KsError.errNoError;
        }

        /// <summary>True when the trigger's source compares with its value as it asks, the time since the wait began.</summary>
        private bool Fires(McTriggerSource trigger, double since, double t)
        {
            double value;
            switch (trigger.SourceType)
            {
                case McTriggerSourceType.triggerTime:
                    value = since;
                    break;
                case McTriggerSourceType.triggerIoInput:
                case McTriggerSourceType.triggerIoOutput:
                    var io = new LogChannel
                    {
                        Source = trigger.SourceType == McTriggerSourceType.triggerIoInput ? KsLogSource.logInput : KsLogSource.logOutput,
                        Index = trigger.SourceIndex, Offset = trigger.SourceBitOffset, DataType = trigger.DataType,
                    };
                    if (IoAt(io.Index) == null)
                        return false;
                    value = Decode(Value(io, t), io.DataType);
                    break;
                default:
                    var variable = new LogChannel { Source = KsLogSource.logAxis, Index = trigger.SourceIndex, Variable = (int)trigger.Variable };
                    if (AxisAt(variable.Index) == null)
                        return false;
                    value = Decode(Value(variable, t), KsLogDataType.logDouble);
                    break;
            }
            switch (trigger.Type)
            {
                case McTriggerType.triggerEqual: return value == trigger.Value;
                case McTriggerType.triggerNotEqual: return value != trigger.Value;
                case McTriggerType.triggerAbove: return value > trigger.Value;
                case McTriggerType.triggerAboveEqual: return value >= trigger.Value;
                case McTriggerType.triggerBelow: return value < trigger.Value;
                default: return value <= trigger.Value;
            }
        }

        /// <summary>A motion command that holds its axis (or group path) until the trigger fires.</summary>
        private Plan Waiting(AxisState state, McTriggerSource trigger)
        {
            double began = 0;
            return new Plan
            {
                Moving = state,
                Begin = (p, a, t) =>
                {
                    Hold(a, t);
                    began = t;
                },
                Until = t => Fires(trigger, t - began, t),
            };
        }

        public Command AxisWaitForTrigger(Axis axis, int trigger, McBufferMode mode)
        {
            KsError error = trigger < 0 || trigger >= Triggers.Count ? KsError.errWrongParameter : CanMove(axis, Moveable);
            if (error != KsError.errNoError)
                return Immediate(error);
            return Run(axis, mode, Waiting(AxisState.axisStandStill, Triggers[trigger]));
        }
    }

    internal partial class K4Link
    {
        /// <summary>A trigger's record, in the order SetTrigger writes it: source type, type, value, handle, index, bit offset, data type, variable.</summary>
        private static McTriggerSource Trigger(Frame f) => new McTriggerSource
        {
            SourceType = (McTriggerSourceType)f.Int(), Type = (McTriggerType)f.Int(), Value = f.Double(), SourceHandle = f.ULong(),
            SourceIndex = f.Int(), SourceBitOffset = f.Int(), DataType = (KsLogDataType)f.Int(), Variable = (McTriggerVariableType)f.Int(),
        };

        private static void Put(Frame f, McTriggerSource trigger)
        {
            f.Put((int)trigger.SourceType);
            f.Put((int)trigger.Type);
            f.Put(trigger.Value);
            f.Put(BitConverter.GetBytes(trigger.SourceHandle));
            foreach (int value in new[] { trigger.SourceIndex, trigger.SourceBitOffset, (int)trigger.DataType, (int)trigger.Variable })
                f.Put(value);
        }

        /// <summary>SetTrigger, GetTrigger (the index at 8, the record after it) and GetTriggers (the count at 8, the records after it).</summary>
        private KsError ExecuteTrigger(KsFunctions function, Frame f)
        {
            if (function == KsFunctions.fctGetTriggers)
            {
                f.Put(_bus.Triggers.Count);
                foreach (McTriggerSource trigger in _bus.Triggers)
                    Put(f, trigger);
                return KsError.errNoError;
            }
            int index = f.Int();
            if (function == KsFunctions.fctSetTrigger)
                return _bus.SetTrigger(index, Trigger(f));
            if (index < 0 || index >= _bus.Triggers.Count)
                return KsError.errWrongParameter;
            Put(f, _bus.Triggers[index]);
            return KsError.errNoError;
        }
    }
}
