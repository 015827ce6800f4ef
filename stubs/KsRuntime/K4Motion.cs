// Stands in for the EtherCAT runtime's motion commands of the K4 protocol (004's and 013's Motion): each command's
// arguments at the offsets the API writes them, its status record right after them; the axes of Axes.cs answer.
// The group commands are Groups.cs's (their splines and kinematics: Splines.cs, Kinematics.cs); touch probes, cam and
// cyclic switches and waits for a trigger are Signals.cs's; the test and tuning commands and the torque set point
// are AxisTests.cs's.
using System;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class K4Link
    {
        /// <summary>Puts a command's status record at the given place.</summary>
        private static KsError Answer(Frame f, int at, Command command)
        {
            f.At = at;
            f.Put(command);
            return KsError.errNoError;
        }

        /// <summary>The functions ExecuteMotion answers from a known axis, after its commands.</summary>
        private static readonly KsFunctions[] AxisQueries =
        {
            KsFunctions.fctGetAxisPosition, KsFunctions.fctGetAxisVelocity, KsFunctions.fctGetAxisParameter, KsFunctions.fctGetAxisAvailableControlModes,
            KsFunctions.fctGetAxisState, KsFunctions.fctGetAxisMotionState, KsFunctions.fctGetAxisInfo, KsFunctions.fctGetAxisError,
            KsFunctions.fctReadAxisActualPosition, KsFunctions.fctReadAxisStatusWord, KsFunctions.fctWriteAxisControlWord, KsFunctions.fctSetAxisTorquePolarity,
            KsFunctions.fctSetAxisHomeSwitch, KsFunctions.fctEnableAxisUnitConversion, KsFunctions.fctGetAxisCamInfo,
        };

        private KsError ExecuteMotion(KsFunctions function, Frame f)
        {
            Axis axis = function == KsFunctions.fctGetAxesStatus || function == KsFunctions.fctUpdateCommand ? null : _bus.AxisAt(f.Int());
            double t = Bus.Seconds;
            switch (function)
            {
                case KsFunctions.fctPowerAxis:
                    bool enable = f.Int() == 1;
                    return Answer(f, 24, _bus.Power(axis, enable));
                case KsFunctions.fctResetAxis:
                    return Answer(f, 12, _bus.Reset(axis));
                case KsFunctions.fctMoveAxisAbsolute:
                case KsFunctions.fctMoveAxisContinuousAbsolute:
                    // Position, velocity, (end velocity,) acceleration, deceleration, jerk, direction, buffer mode.
                    bool continuous = function == KsFunctions.fctMoveAxisContinuousAbsolute;
                    double position = f.Double(), velocity = f.Double(), end = continuous ? f.Double() : 0;
                    f.At += 24;
                    var direction = (McDirection)f.Int();
                    return Answer(f, continuous ? 68 : 60, _bus.Move(axis, MoveKind.Absolute, position, velocity, end, direction, (McBufferMode)f.Int()));
                case KsFunctions.fctMoveAxisRelative:
                case KsFunctions.fctMoveAxisAdditive:
                case KsFunctions.fctMoveAxisContinuousRelative:
                    // Distance, velocity, (end velocity,) acceleration, deceleration, jerk, buffer mode.
                    continuous = function == KsFunctions.fctMoveAxisContinuousRelative;
                    position = f.Double();
                    velocity = f.Double();
                    end = continuous ? f.Double() : 0;
                    f.At += 24;
                    MoveKind kind = function == KsFunctions.fctMoveAxisAdditive ? MoveKind.Additive : MoveKind.Relative;
                    return Answer(f, continuous ? 64 : 56, _bus.Move(axis, kind, position, velocity, end, McDirection.mcPositiveDirection, (McBufferMode)f.Int()));
                case KsFunctions.fctInchAxis:
                    // Distance, velocity, acceleration, deceleration, jerk, direction.
                    position = f.Double();
                    velocity = f.Double();
                    f.At += 24;
                    return Answer(f, 56, _bus.Move(axis, MoveKind.Relative, Math.Abs(position), velocity, 0, (McDirection)f.Int(), McBufferMode.mcAborting));
                case KsFunctions.fctMoveAxisVelocity:
                case KsFunctions.fctJogAxis:
                    // Velocity, acceleration, deceleration, jerk, direction, (buffer mode).
                    velocity = f.Double();
                    f.At += 24;
                    direction = (McDirection)f.Int();
                    bool jog = function == KsFunctions.fctJogAxis;
                    return Answer(f, jog ? 48 : 52, _bus.MoveVelocity(axis, Math.Abs(velocity), velocity < 0 ? McDirection.mcNegativeDirection : direction,
                        jog ? McBufferMode.mcAborting : (McBufferMode)f.Int()));
                case KsFunctions.fctHaltAxis:
                case KsFunctions.fctStopAxis:
                    // Deceleration, jerk, (buffer mode).
                    double deceleration = f.Double();
                    f.At += 8;
                    bool stop = function == KsFunctions.fctStopAxis;
                    return Answer(f, stop ? 28 : 32, _bus.Halt(axis, deceleration, stop ? McBufferMode.mcAborting : (McBufferMode)f.Int(), stop));
                case KsFunctions.fctHomeAxis:
                    // Position, velocity, end velocity, acceleration, deceleration, jerk, direction, homing mode.
                    position = f.Double();
                    velocity = f.Double();
                    f.At = 64;
                    return Answer(f, 68, _bus.Home(axis, position, velocity, (McHomingMode)f.Int()));
                case KsFunctions.fctUpdateCommand:
                    // Position, velocity, end velocity, acceleration, deceleration, jerk, then the command's record.
                    position = f.Double();
                    velocity = f.Double();
                    end = f.Double();
                    f.At += 8;
                    deceleration = f.Double();
                    f.At = 56;
                    return Answer(f, 112, _bus.Update(f.ULong(), position, velocity, end, deceleration));

                case KsFunctions.fctSetAxisGear:
                case KsFunctions.fctSetAxisGearInPos:
                case KsFunctions.fctSetAxisCam:
                    // Master (read first), slave, permanent, then the function's own arguments.
                    Axis slave = _bus.AxisAt(f.Int());
                    f.At += 4;
                    if (function == KsFunctions.fctSetAxisCam)
                    {
                        double masterOffset = f.Double(), slaveOffset = f.Double(), masterScaling = f.Double(), slaveScaling = f.Double();
                        var startMode = (McCamStartMode)f.Int();
                        f.At = 68;
                        int cam = f.Int();
                        return Answer(f, 76, _bus.Cam(axis, slave, cam, masterOffset, slaveOffset, masterScaling, slaveScaling, startMode, (McBufferMode)f.Int()));
                    }
                    double ratio = f.Double();
                    if (function == KsFunctions.fctSetAxisGear)
                    {
                        f.At = 56;
                        return Answer(f, 60, _bus.Gear(axis, slave, ratio, (McBufferMode)f.Int()));
                    }
                    f.At = 32;
                    double masterSync = f.Double(), slaveSync = f.Double();
                    f.At = 60;
                    velocity = f.Double();
                    f.At = 92;
                    return Answer(f, 96, _bus.GearInPos(axis, slave, ratio, masterSync, slaveSync, velocity, (McBufferMode)f.Int()));
                case KsFunctions.fctSetCamTable:
                    // Index (read first), point count, master-absolute, slave-absolute, periodic, interpolation, then the
                    // master positions from 88 and the slave positions from 16472.
                    int at = f.At - 4, count = f.Int();
                    var table = new CamTable { MasterAbsolute = f.Int() == 1, SlaveAbsolute = f.Int() == 1, Periodic = f.Int() == 1 };
                    table.Master = Enumerable.Range(0, count).Select(i => BitConverter.ToDouble(f.Data, 88 + 8 * i)).ToArray();
                    table.Slave = Enumerable.Range(0, count).Select(i => BitConverter.ToDouble(f.Data, 16472 + 8 * i)).ToArray();
                    KsError error = _bus.SetCamTable(BitConverter.ToInt32(f.Data, at), table);
                    return Answer(f, 32, Bus.Immediate(error));

                case KsFunctions.fctSetAxisPosition:
                case KsFunctions.fctSetAxisVelocity:
                    return _bus.SetPoint(axis, function == KsFunctions.fctSetAxisPosition ? McControlMode.modeDirectPos : McControlMode.modeDirectVel, f.Double());
                case KsFunctions.fctSetAxisPositionOffset:
                    position = f.Double();
                    return Answer(f, 28, _bus.SetPositionOffset(axis, position, f.Int() == 1));
                case KsFunctions.fctSetAxisControlMode:
                    return Answer(f, 16, _bus.SetControlMode(axis, (McControlMode)f.Int()));
                case KsFunctions.fctSetAxisParameter:
                    var parameter = (McAxisParameter)f.Int();
                    return Answer(f, 28, _bus.SetParameter(axis, parameter, f.Double()));

                case KsFunctions.fctSetAxisTouchProbe:
                    // Window only, first and last position; the trigger from 96 (probe id, software, edge, index pulse,
                    // axis switch, module index, bit offset); the status at 40.
                    bool windowOnly = f.Int() == 1;
                    double first = f.Double(), last = f.Double();
                    f.At = 96;
                    var trigger = new McProbeTrigger
                    {
                        TouchProbeId = f.Int(), Software = f.Int() == 1, Edge = f.Int() == 1, IndexPulse = f.Int() == 1, AxisSwitch = f.Int() == 1,
                        Index = f.Int(), Offset = f.Int(),
                    };
                    return Answer(f, 40, _bus.TouchProbe(axis, trigger, windowOnly, first, last));
                case KsFunctions.fctSetAxisCamSwitch:
                    // Switch count, output count, enable mask, value source; the switches from word 21 (10 words each:
                    // track, first and last on position, direction, mode, duration), the outputs from word 2581 (axis,
                    // index, offset); the status at 28.
                    int switches = f.Int(), outputs = f.Int();
                    uint mask = (uint)f.Int();
                    Func<int, int> word = w => BitConverter.ToInt32(f.Data, w * 4);
                    Func<int, double> real = w => BitConverter.ToDouble(f.Data, w * 4);
                    McCamSwitch[] cams = Enumerable.Range(0, Math.Max(0, Math.Min(switches, 256))).Select(i => new McCamSwitch
                    {
                        TrackNumber = word(21 + 10 * i), FirstOnPosition = real(23 + 10 * i), LastOnPosition = real(25 + 10 * i),
                        AxisDirection = word(27 + 10 * i), CamSwitchMode = word(28 + 10 * i), Duration = real(29 + 10 * i),
                    }).ToArray();
                    McOutput[] tracks = Enumerable.Range(0, Math.Max(0, Math.Min(outputs, 32)))
                        .Select(i => new McOutput { Axis = word(2581 + 3 * i) == 1, Index = word(2582 + 3 * i), Offset = word(2583 + 3 * i) }).ToArray();
                    return Answer(f, 28, _bus.CamSwitch(axis, cams, tracks, mask));
                case KsFunctions.fctSetAxisCyclicSwitch:
                    // Start position, interval type, interval, duration type, duration, value source; the output from 104;
                    // the status at 48.
                    double start = f.Double();
                    var intervalType = (McLengthType)f.Int();
                    double interval = f.Double();
                    var durationType = (McLengthType)f.Int();
                    double duration = f.Double();
                    f.At = 104;
                    var output = new McOutput { Axis = f.Int() == 1, Index = f.Int(), Offset = f.Int() };
                    return Answer(f, 48, _bus.CyclicSwitch(axis, output, start, intervalType, interval, durationType, duration));
                case KsFunctions.fctAxisWaitForTrigger:
                    int index = f.Int();
                    return Answer(f, 20, _bus.AxisWaitForTrigger(axis, index, (McBufferMode)f.Int()));
                case KsFunctions.fctTestAxis:
                    return Answer(f, 20, _bus.Test(axis, f.Double()));
                case KsFunctions.fctSetAxisTorque:
                    return _bus.SetTorque(axis, f.Double());
                case FctTuneAxisPid:
                    return TuneAxisPid(axis, f);
            }
            if (axis == null && function != KsFunctions.fctGetAxesStatus)
                return AxisQueries.Contains(function) ? KsError.errWrongParameter : Refuse(function, f);
            switch (function)
            {
                case KsFunctions.fctGetAxisPosition:
                case KsFunctions.fctGetAxisVelocity:
                    f.At = 16;
                    f.Put(function == KsFunctions.fctGetAxisPosition ? axis.Position(t) : axis.Velocity(t));
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisParameter:
                    double value = _bus.GetParameter(axis, (McAxisParameter)f.Int());
                    f.Put(value);
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisAvailableControlModes:
                    f.Put(_bus.AvailableControlModes().Aggregate(0, (mask, mode) => mask | 1 << (int)mode));
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisState:
                    f.Put((int)_bus.StateOf(axis));
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisMotionState:
                    f.Put((int)_bus.MotionStateOf(axis, t));
                    f.Put((int)(axis.Velocity(t) < 0 ? McDirection.mcNegativeDirection : McDirection.mcPositiveDirection));
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisInfo:
                    foreach (bool flag in Flags(axis, t))
                        f.Put(flag ? 1 : 0);
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisError:
                    f.Put(0);
                    return KsError.errNoError;
                case KsFunctions.fctReadAxisActualPosition:
                case KsFunctions.fctReadAxisStatusWord:
                case KsFunctions.fctWriteAxisControlWord:
                case KsFunctions.fctSetAxisTorquePolarity:
                case KsFunctions.fctSetAxisHomeSwitch:
                    return ExecuteDrive(function, axis, f, t);
                case KsFunctions.fctEnableAxisUnitConversion:
                    axis.Parameters[McAxisParameter.mcRealUnitConversion] = f.Int() == 1 ? 1 : 0;
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisCamInfo:
                    // In sync, end of profile, repetitions, row, then the slave's position and the profile's lowest and
                    // highest slave positions (doubles), from 12.
                    CamTable cam = axis.Cam;
                    int row = 0, repetitions = 0;
                    double x = cam != null ? axis.CamInput(t) : 0;
                    cam?.At(x, out row, out repetitions);
                    double[] profile = cam?.Slave.Select(axis.CamOutput).ToArray() ?? new[] { axis.Position(t) };
                    foreach (int flag in new[] { cam != null && axis.Motion != null && axis.Motion.InSync ? 1 : 0, cam != null && !cam.Periodic && x >= cam.Master.Last() ? 1 : 0, repetitions, row })
                        f.Put(flag);
                    foreach (double position in new[] { axis.Position(t), profile.Min(), profile.Max() })
                        f.Put(position);
                    return KsError.errNoError;
                case KsFunctions.fctGetAxesStatus:
                    // The count and the indexes; each axis's record from word 260, 38 words apiece.
                    int[] indexes = new int[f.Int()];
                    for (int i = 0; i < indexes.Length; i++)
                        indexes[i] = f.Int();
                    for (int i = 0; i < indexes.Length; i++)
                    {
                        axis = _bus.AxisAt(indexes[i]);
                        if (axis == null)
                            return KsError.errWrongParameter;
                        PutAxisStatus(f, (260 + 38 * i) * 4, axis, t);
                    }
                    return KsError.errNoError;
            }
            return Refuse(function, f);
        }

        /// <summary>Home switch, positive and negative limit switch, simulation, communication ready, ready for power on, power on, homed, warning.</summary>
        private bool[] Flags(Axis axis, double t)
        {
            bool ready = _bus.StateOf(axis) != AxisState.axisOffline;
            return new[] { Math.Abs(axis.Position(t) - axis.HomeSwitch) * axis.Resolution < 1, false, false, axis.Slave.Id < 0, ready, ready, axis.Powered, axis.Homed, false };
        }

        /// <summary>
        /// An axis's status record: state, motion state, direction, the flags (power on for both directions after
        /// them), the motion error, then actual, second encoder, set and command position, actual and set velocity,
        /// torques, following error and current (doubles from word 16), digital inputs and outputs.
        /// </summary>
        private void PutAxisStatus(Frame f, int at, Axis axis, double t)
        {
            f.At = at;
            double position = axis.Position(t), velocity = axis.Velocity(t), torque = Bus.TorqueOf(axis, t);
            f.Put((int)_bus.StateOf(axis));
            f.Put((int)_bus.MotionStateOf(axis, t));
            f.Put((int)(velocity < 0 ? McDirection.mcNegativeDirection : McDirection.mcPositiveDirection));
            bool[] flags = Flags(axis, t);
            foreach (bool flag in flags.Concat(new[] { axis.Powered, axis.Powered }))
                f.Put(flag ? 1 : 0);
            f.Put(0);
            f.At = at + 16 * 4;
            foreach (double value in new[] { position, position, position, position, velocity, velocity, torque, torque })
                f.Put(value);
            f.At = at + 36 * 4;
            f.Put(_bus.AxisIo(axis, false));
            f.Put(_bus.AxisIo(axis, true));
        }
    }
}
