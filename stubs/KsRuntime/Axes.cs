// Stands in for the EtherCAT runtime's motion control: each axis follows the motion command it was given the way a
// drive follows the set points the master sends it every cycle. A move travels to its target at the commanded
// velocity (a continuous move then keeps its end velocity); a velocity move or a jog keeps its velocity until
// another command takes over; halt and stop brake at their deceleration (a stop locks the axis until it stands);
// homing travels to the home switch (where the position was 0, or the last homing position) and there takes the
// commanded position; gear and cam make the axis follow a master axis. A buffered command starts when the one
// before it is done, in velocity or in sync; an aborting one aborts the axis's running and buffered commands.
// Velocity changes at once, except while braking. Moves need a master-interpolated, PID or drive-interpolated
// control mode; the direct modes take set points (SetAxisPosition, SetAxisVelocity) instead.
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    /// <summary>
    /// An axis: a drive on the bus, or a simulated one (its slave's id is -1). Its profile is laid from time T0 (in
    /// seconds): the position P0 and the velocity V0, which changes at the acceleration A for Duration seconds, after
    /// which the axis keeps the velocity VAfter. While Follow is set (gear, cam) the position is a function of the
    /// time, through the Master's position.
    /// </summary>
    internal partial class Axis
    {
        public Slave Slave;
        public int Resolution;
        public bool Powered, Homed;
        public McControlMode ControlMode;
        public double P0, V0, A, T0, Duration, VAfter;
        public Func<double, double> Follow;
        public Axis Master;
        /// <summary>While the axis follows a cam: the table and the table's master value at a time.</summary>
        public CamTable Cam;
        public Func<double, double> CamInput;
        /// <summary>While the axis follows a cam: its position at a table's slave value.</summary>
        public Func<double, double> CamOutput;
        public double Target;
        public double HomeSwitch;
        public Plan Plan;
        public AxisState Reported;
        public readonly List<Plan> Buffered = new List<Plan>();
        public readonly Dictionary<McAxisParameter, double> Parameters = new Dictionary<McAxisParameter, double>();

        public Command Motion => Plan?.Command;

        public double Position(double t)
        {
            if (Follow != null)
                return Follow(t);
            double dt = Math.Max(0, t - T0), d = Math.Min(dt, Duration);
            return P0 + V0 * d + A * d * d / 2 + VAfter * (dt - d);
        }

        public double Velocity(double t)
        {
            if (Follow != null)
                return (Follow(t) - Follow(t - 0.001)) / 0.001;
            double dt = Math.Max(0, t - T0);
            return dt < Duration ? V0 + A * dt : VAfter;
        }

        /// <summary>Lays a new profile from the time t on, from where the axis is then.</summary>
        public void Lay(double t, double v0, double a, double duration, double vAfter)
        {
            P0 = Position(t);
            T0 = t;
            V0 = v0;
            A = a;
            Duration = duration;
            VAfter = vAfter;
            Follow = null;
            Master = null;
            Cam = null;
            CamInput = null;
            CamOutput = null;
        }

        /// <summary>The acceleration at the time t: its profile's, or how the velocity it follows changes.</summary>
        public double Acceleration(double t)
        {
            if (Follow != null)
                return (Velocity(t) - Velocity(t - 0.001)) / 0.001;
            return t >= T0 && t - T0 < Duration ? A : 0;
        }

        /// <summary>True when this axis follows the given one, directly or through other masters.</summary>
        public bool Follows(Axis axis)
        {
            for (Axis master = Master; master != null; master = master.Master)
                if (master == axis)
                    return true;
            return false;
        }
    }

    /// <summary>A motion command on an axis: its parameters (which UpdateCommand changes) and how it lays the profile.</summary>
    internal class Plan
    {
        public Command Command;
        public AxisState Moving;
        public double Position, Velocity, EndVelocity, Deceleration, Sign = 1;
        public double From, Base;
        public double EndsAt = double.PositiveInfinity;
        public double SyncAt = double.PositiveInfinity;
        /// <summary>When set, the command is done at the first time it holds (a wait for a trigger).</summary>
        public Func<double, bool> Until;
        public Action<Plan, Axis, double> Begin;
        public Action<Axis, double> End;
    }

    /// <summary>A cam table: slave positions over master positions, linearly interpolated.</summary>
    internal class CamTable
    {
        public double[] Master, Slave;
        public bool MasterAbsolute, SlaveAbsolute, Periodic;

        public double At(double x) => At(x, out _, out _);

        /// <summary>The slave value at the master value x, with the row (the segment's first point) and the periods passed.</summary>
        public double At(double x, out int row, out int repetitions)
        {
            int n = Master.Length;
            double first = Master[0], last = Master[n - 1];
            repetitions = 0;
            if (Periodic && last > first)
            {
                repetitions = (int)Math.Floor((x - first) / (last - first));
                x = first + ((x - first) % (last - first) + (last - first)) % (last - first);
            }
            row = 0;
            if (x <= first)
                return Slave[0];
            row = n - 1;
            if (x >= last)
                return Slave[n - 1];
            int i = 1;
            while (Master[i] < x)
                i++;
            row = i - 1;
            return Slave[i - 1] + (Slave[i] - Slave[i - 1]) * (x - Master[i - 1]) / (Master[i] - Master[i - 1]);
        }
    }

    internal enum MoveKind
    {
        Absolute,
        Relative,
        Additive,
    }

    internal partial class Bus
    {
        public readonly Dictionary<int, CamTable> CamTables = new Dictionary<int, CamTable>();

        /// <summary>The axis of an index, or of an alias while aliases are enabled.</summary>
        public Axis AxisAt(int index) => Aliases ? Axes.FirstOrDefault(a => a.Slave.Alias == index) : index >= 0 && index < Axes.Count ? Axes[index] : null;

        private bool Feature(KsFeature feature) => Features.TryGetValue(feature, out double value) && value != 0;

        public AxisState StateOf(Axis axis)
        {
            if (State != EthercatState.ecatOP || axis.Slave.State != EthercatState.ecatOP)
                return AxisState.axisOffline;
            if (!axis.Powered)
                return AxisState.axisDisabled;
            if (axis.Motion != null && axis.Motion.Busy)
                return axis.Plan.Moving;
            return axis.Velocity(Seconds) != 0 ? AxisState.axisContinuousMotion : AxisState.axisStandStill;
        }

        public McMotionState MotionStateOf(Axis axis, double t)
        {
            double v = axis.Velocity(t);
            if (v == 0)
                return McMotionState.mcHalted;
            if (axis.Follow == null && t - axis.T0 < axis.Duration && axis.A != 0)
                return Math.Sign(axis.A) == Math.Sign(v) ? McMotionState.mcAccelerating : McMotionState.mcDecelerating;
            return McMotionState.mcConstantVelocity;
        }

        /// <summary>The control modes the axes offer: those of the access mode's set points.</summary>
        public McControlMode[] AvailableControlModes()
        {
            int access = Features.TryGetValue(KsFeature.featureAccessMode, out double mode) ? (int)mode : (int)KsAccessMode.accessPos;
            bool pos = access != (int)KsAccessMode.accessVel && access != (int)KsAccessMode.accessTor;
            bool vel = access != (int)KsAccessMode.accessPos && access != (int)KsAccessMode.accessTor;
            bool tor = access == (int)KsAccessMode.accessTor || access >= (int)KsAccessMode.accessPosVelTor;
            var modes = new List<McControlMode> { McControlMode.modeManual };
            if (pos) modes.Add(McControlMode.modeDirectPos);
            if (vel) modes.Add(McControlMode.modeDirectVel);
            if (tor) modes.Add(McControlMode.modeDirectTor);
            if (vel) modes.Add(McControlMode.modePidVel);
            if (tor) modes.Add(McControlMode.modePidTor);
            if (pos) modes.Add(McControlMode.modeMasterIntPos);
            if (vel) modes.Add(McControlMode.modeMasterIntVel);
            if (tor) modes.Add(McControlMode.modeMasterIntTor);
            if (Feature(KsFeature.featureProfilePosition)) modes.Add(McControlMode.modeSlaveInt);
            return modes.ToArray();
        }

        /// <summary>
        /// The objects mapped to an axis's process image, a bit each: inputs status word 1, actual position 2, second
        /// encoder 4, actual velocity 8, actual torque 16, touch probe status 32, mode display 64, digital inputs 128;
        /// outputs control word 1, target position 2, velocity 4, torque 8, torque offset 16, touch probe control 32,
        /// mode 64, digital outputs 128. They follow the access mode and the features enabled; a simulated axis has none.
        /// </summary>
        public void Mapping(Axis axis, out uint inputs, out uint outputs)
        {
            inputs = outputs = 0;
            if (axis.Slave.Id < 0)
                return;
            McControlMode[] modes = AvailableControlModes();
            bool pos = modes.Contains(McControlMode.modeDirectPos), vel = modes.Contains(McControlMode.modeDirectVel), tor = modes.Contains(McControlMode.modeDirectTor);
            bool modeSwitch = (pos ? 1 : 0) + (vel ? 1 : 0) + (tor ? 1 : 0) > 1 || Feature(KsFeature.featureSyncControlMode);
            inputs = 1 | 2 | (Feature(KsFeature.featureSecondEncoder) ? 4u : 0) | (Feature(KsFeature.featureActualVelocity) ? 8u : 0)
                | (Feature(KsFeature.featureActualTorque) ? 16u : 0) | (Feature(KsFeature.featureTouchProbe) ? 32u : 0)
                | (modeSwitch ? 64u : 0) | (Feature(KsFeature.featureAxisInput) ? 128u : 0);
            outputs = 1 | (pos ? 2u : 0) | (vel ? 4u : 0) | (tor ? 8u : 0) | (Feature(KsFeature.featureTorqueOffset) ? 16u : 0)
                | (Feature(KsFeature.featureTouchProbe) ? 32u : 0) | (modeSwitch ? 64u : 0) | (Feature(KsFeature.featureAxisOutput) ? 128u : 0);
        }

        /// <summary>Ends the motions whose time has come, starts the buffered ones after them and reports state changes.</summary>
        private void AdvanceAxes(double t)
        {
            for (int index = 0; index < Axes.Count; index++)
            {
                Axis axis = Axes[index];
                AdvancePlans(axis, t);
                AxisState state = StateOf(axis);
                if (state != axis.Reported)
                    Messages?.State(KsLogSource.logAxis, index, axis.Slave.Name, (int)state);
                axis.Reported = state;
            }
            foreach (Group group in Groups)
                AdvancePlans(group.Path, t);
        }

        /// <summary>Ends an axis's (or a group path's) motion whose time has come and starts the buffered one after it.</summary>
        private void AdvancePlans(Axis axis, double t)
        {
            for (int guard = 0; guard < 100; guard++)
            {
                Plan plan = axis.Plan;
                if (plan != null && plan.Command.Busy)
                {
                    if (t >= plan.SyncAt)
                        plan.Command.InSync = true;
                    if (plan.Until != null && plan.EndsAt > t && plan.Until(t))
                        plan.EndsAt = t;
                    if (t >= plan.EndsAt)
                    {
                        axis.Plan = null;
                        plan.End?.Invoke(axis, plan.EndsAt);
                        plan.Command.Done = true;
                        plan.Command.Active = false;
                        if (axis.Buffered.Count > 0)
                            Begin(axis, axis.Buffered[0], plan.EndsAt);
                        continue;
                    }
                    if (axis.Buffered.Count > 0 && (plan.Command.InVelocity || plan.Command.InSync))
                        Begin(axis, axis.Buffered[0], t);
                }
                else if (axis.Buffered.Count > 0)
                    Begin(axis, axis.Buffered[0], t);
                break;
            }
        }

        /// <summary>A motion command's record, which its axis completes.</summary>
        private Command Register()
        {
            var command = new Command { Handle = (1UL << 56) | ++_lastHandle, Due = long.MaxValue };
            _commands[command.Handle] = command;
            return command;
        }

        /// <summary>The answer to a command on an axis that cannot take it now, or errNoError.</summary>
        private KsError CanMove(Axis axis, params AxisState[] states)
        {
            if (axis == null)
                return KsError.errWrongParameter;
            if (!states.Contains(StateOf(axis)))
                return KsError.errWrongAxisState;
            if (axis.ControlMode == McControlMode.modeManual || axis.ControlMode == McControlMode.modeDirectPos
                || axis.ControlMode == McControlMode.modeDirectVel || axis.ControlMode == McControlMode.modeDirectTor)
                return KsError.errWrongControlMode;
            return KsError.errNoError;
        }

        private static readonly AxisState[] Moveable = { AxisState.axisStandStill, AxisState.axisDiscreteMotion, AxisState.axisContinuousMotion, AxisState.axisSynchronizedMotion };

        /// <summary>Starts a motion command now (aborting what runs), or after the running one (buffered).</summary>
        private Command Run(Axis axis, McBufferMode mode, Plan plan)
        {
            plan.Command = Register();
            plan.Command.Stopped = () =>
            {
                if (axis.Plan == plan)
                {
                    axis.Plan = null;
                    Hold(axis, Seconds);
                }
                axis.Buffered.Remove(plan);
            };
            if (mode == McBufferMode.mcAborting || axis.Motion == null || !axis.Motion.Busy)
            {
                foreach (Plan buffered in axis.Buffered.ToList())
                    Abort(buffered.Command.Handle);
                Begin(axis, plan, Seconds);
            }
            else
                axis.Buffered.Add(plan);
            return plan.Command;
        }

        private void Begin(Axis axis, Plan plan, double t)
        {
            Plan running = axis.Plan;
            if (running != null && running != plan && running.Command.Busy)
            {
                running.Command.Aborted = true;
                running.Command.Active = false;
            }
            axis.Buffered.Remove(plan);
            axis.Plan = plan;
            plan.From = axis.Position(t);
            plan.Base = axis.Target;
            plan.Command.Active = true;
            plan.Begin(plan, axis, t);
        }

        private static void Hold(Axis axis, double t)
        {
            axis.Lay(t, 0, 0, 0, 0);
            axis.Target = axis.P0;
        }

        /// <summary>Travels from where the axis is to the target at the plan's velocity.</summary>
        private static void Travel(Plan plan, Axis axis, double t, double target)
        {
            double from = axis.Position(t), s = Math.Sign(target - from), duration = Math.Abs(target - from) / plan.Velocity;
            axis.Lay(t, s * plan.Velocity, 0, duration, s * plan.EndVelocity);
            axis.Target = target;
            plan.EndsAt = t + duration;
        }

        /// <summary>Brakes from the axis's velocity to a stand at the plan's deceleration (at once without one).</summary>
        private static void Brake(Plan plan, Axis axis, double t)
        {
            double v = axis.Velocity(t), duration = plan.Deceleration > 0 ? Math.Abs(v) / plan.Deceleration : 0;
            axis.Lay(t, v, -Math.Sign(v) * plan.Deceleration, duration, 0);
            axis.Target = axis.Position(t + duration);
            plan.EndsAt = t + duration;
        }

        private static double DirectionSign(Axis axis, McDirection direction) =>
            direction == McDirection.mcNegativeDirection ? -1
            : direction == McDirection.mcCurrentDirection && axis.Velocity(Seconds) < 0 ? -1 : 1;

        public Command Power(Axis axis, bool enable)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (StateOf(axis) == AxisState.axisOffline)
                return Immediate(KsError.errWrongSubsystemState);
            if (!enable)
                foreach (Plan plan in axis.Buffered.Concat(new[] { axis.Plan }).Where(p => p != null).ToList())
                    Abort(plan.Command.Handle);
            axis.Powered = enable;
            return Immediate(KsError.errNoError);
        }

        public Command Reset(Axis axis) =>
            Immediate(axis == null ? KsError.errWrongParameter : StateOf(axis) == AxisState.axisOffline ? KsError.errWrongSubsystemState : KsError.errNoError);

        /// <summary>
        /// Moves to a position (absolute), by a distance from where the axis is (relative), or by a distance from the
        /// last target (additive), at the given velocity (units per second); a continuous move keeps the end velocity.
        /// </summary>
        public Command Move(Axis axis, MoveKind kind, double position, double velocity, double endVelocity, McDirection direction, McBufferMode mode)
        {
            KsError error = velocity <= 0 ? KsError.errWrongParameter : CanMove(axis, Moveable);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisDiscreteMotion, Position = position, Velocity = velocity, EndVelocity = Math.Abs(endVelocity),
                Sign = kind == MoveKind.Relative ? DirectionSign(axis, direction) : 1,
                Begin = (p, a, t) => Travel(p, a, t, kind == MoveKind.Absolute ? p.Position : kind == MoveKind.Relative ? p.From + p.Sign * p.Position : p.Base + p.Position),
            };
            return Run(axis, mode, plan);
        }

        /// <summary>Moves at the velocity in the direction until another command takes over (velocity move, jog).</summary>
        public Command MoveVelocity(Axis axis, double velocity, McDirection direction, McBufferMode mode)
        {
            KsError error = velocity <= 0 ? KsError.errWrongParameter : CanMove(axis, Moveable);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisContinuousMotion, Velocity = velocity, Sign = DirectionSign(axis, direction),
                Begin = (p, a, t) =>
                {
                    a.Lay(t, p.Sign * p.Velocity, 0, 0, p.Sign * p.Velocity);
                    a.Target = a.P0;
                    p.Command.InVelocity = true;
                },
            };
            return Run(axis, mode, plan);
        }

        /// <summary>Brakes to a stand: halt (a motion command) or stop (which locks the axis until it stands).</summary>
        public Command Halt(Axis axis, double deceleration, McBufferMode mode, bool stop)
        {
            KsError error = deceleration < 0 ? KsError.errWrongParameter
                : stop ? CanMove(axis, Moveable.Concat(new[] { AxisState.axisHoming, AxisState.axisLocked }).ToArray())
                : CanMove(axis, Moveable);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan { Moving = stop ? AxisState.axisLocked : AxisState.axisDiscreteMotion, Deceleration = deceleration, Begin = Brake };
            return Run(axis, stop ? McBufferMode.mcAborting : mode, plan);
        }

        /// <summary>
        /// Homes the axis: on position it takes the position where it stands; else it travels to the home switch at
        /// the velocity and takes the position there, where the switch is from then on.
        /// </summary>
        public Command Home(Axis axis, double position, double velocity, McHomingMode homingMode)
        {
            KsError error = velocity <= 0 && homingMode != McHomingMode.homingOnPosition ? KsError.errWrongParameter : CanMove(axis, AxisState.axisStandStill);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisHoming, Position = position, Velocity = velocity,
                Begin = (p, a, t) =>
                {
                    if (homingMode == McHomingMode.homingOnPosition)
                    {
                        Hold(a, t);
                        p.EndsAt = t;
                    }
                    else
                        Travel(p, a, t, a.HomeSwitch);
                },
            };
            plan.End = (a, t) =>
            {
                Hold(a, t);
                a.Offset += plan.Position - a.P0;
                a.P0 = a.Target = a.HomeSwitch = plan.Position;
                a.Homed = true;
            };
            return Run(axis, McBufferMode.mcAborting, plan);
        }

        private KsError CanFollow(Axis master, Axis slave)
        {
            if (master == null || slave == null || master == slave || master.Follows(slave))
                return KsError.errWrongParameter;
            return CanMove(slave, Moveable);
        }

        /// <summary>Makes the slave follow the master's moves at the ratio, from where both are.</summary>
        public Command Gear(Axis master, Axis slave, double ratio, McBufferMode mode)
        {
            KsError error = CanFollow(master, slave);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisSynchronizedMotion,
                Begin = (p, a, t) =>
                {
                    double m0 = master.Position(t), s0 = a.Position(t);
                    a.Lay(t, 0, 0, 0, 0);
                    a.Follow = tt => s0 + ratio * (master.Position(tt) - m0);
                    a.Master = master;
                    p.Command.InSync = true;
                },
            };
            return Run(slave, mode, plan);
        }

        /// <summary>
        /// Makes the slave follow the master at the ratio so that it stands at its sync position when the master
        /// stands at its own; it catches up on that relation at the velocity, in sync from then on.
        /// </summary>
        public Command GearInPos(Axis master, Axis slave, double ratio, double masterSync, double slaveSync, double velocity, McBufferMode mode)
        {
            KsError error = CanFollow(master, slave);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisSynchronizedMotion, Velocity = velocity,
                Begin = (p, a, t) =>
                {
                    Func<double, double> synced = tt => slaveSync + ratio * (master.Position(tt) - masterSync);
                    double from = a.Position(t), catchUp = p.Velocity > 0 ? Math.Abs(synced(t) - from) / p.Velocity : 0, inSync = t + catchUp;
                    a.Lay(t, 0, 0, 0, 0);
                    a.Follow = tt => tt >= inSync ? synced(tt) : from + (synced(inSync) - from) * (tt - t) / catchUp;
                    a.Master = master;
                    p.SyncAt = inSync;
                },
            };
            return Run(slave, mode, plan);
        }

        /// <summary>
        /// Makes the slave follow the master through a cam table: the table's master value is the master's position
        /// (from where it was, unless the table is master-absolute) times the master scaling plus the master offset;
        /// the slave's position is the table's value times the slave scaling plus the slave offset, absolute when the
        /// table is slave-absolute and the start mode absolute, else added to where the slave was.
        /// </summary>
        public Command Cam(Axis master, Axis slave, int table, double masterOffset, double slaveOffset, double masterScaling, double slaveScaling,
                           McCamStartMode startMode, McBufferMode mode)
        {
            KsError error = !CamTables.TryGetValue(table, out CamTable cam) ? KsError.errWrongParameter : CanFollow(master, slave);
            if (error != KsError.errNoError)
                return Immediate(error);
            bool absolute = cam.SlaveAbsolute && startMode == McCamStartMode.camAbsolute;
            var plan = new Plan
            {
                Moving = AxisState.axisSynchronizedMotion,
                Begin = (p, a, t) =>
                {
                    double m0 = cam.MasterAbsolute ? 0 : master.Position(t), s0 = a.Position(t);
                    Func<double, double> input = tt => masterScaling * (master.Position(tt) - m0) + masterOffset;
                    double y0 = slaveScaling * cam.At(input(t)) + slaveOffset;
                    Func<double, double> output = y => absolute ? slaveScaling * y + slaveOffset : s0 + slaveScaling * y + slaveOffset - y0;
                    a.Lay(t, 0, 0, 0, 0);
                    a.Follow = tt => output(cam.At(input(tt)));
                    a.Master = master;
                    a.Cam = cam;
                    a.CamInput = input;
                    a.CamOutput = output;
                    p.Command.InSync = true;
                },
            };
            return Run(slave, mode, plan);
        }

        public KsError SetCamTable(int index, CamTable table)
        {
            if (index < 0 || table.Master.Length < 2 || table.Master.Length != table.Slave.Length)
                return KsError.errWrongParameter;
            for (int i = 1; i < table.Master.Length; i++)
                if (table.Master[i] <= table.Master[i - 1])
                    return KsError.errWrongParameter;
            CamTables[index] = table;
            return KsError.errNoError;
        }

        /// <summary>
        /// Changes a motion command while it runs or waits: its position or distance, velocity, end velocity and
        /// deceleration (zero velocity or deceleration keeps them); a running one lays its profile anew from now.
        /// </summary>
        public Command Update(ulong handle, double position, double velocity, double endVelocity, double deceleration)
        {
            Command command = Find(handle);
            foreach (Axis axis in Axes)
                foreach (Plan plan in axis.Buffered.Concat(new[] { axis.Plan }).Where(p => p != null && p.Command == command && command.Busy))
                {
                    plan.Position = position;
                    plan.Velocity = velocity > 0 ? velocity : plan.Velocity;
                    plan.EndVelocity = Math.Abs(endVelocity);
                    plan.Deceleration = deceleration > 0 ? deceleration : plan.Deceleration;
                    if (plan == axis.Plan)
                        plan.Begin(plan, axis, Seconds);
                    return command;
                }
            return command.Busy ? Immediate(KsError.errInvalidHandle) : command;
        }

        /// <summary>A set point in a direct control mode: the drive takes the position, or moves at the velocity.</summary>
        public KsError SetPoint(Axis axis, McControlMode mode, double value)
        {
            if (axis == null)
                return KsError.errWrongParameter;
            if (StateOf(axis) == AxisState.axisOffline || StateOf(axis) == AxisState.axisDisabled)
                return KsError.errWrongAxisState;
            if (axis.ControlMode != mode)
                return KsError.errWrongControlMode;
            double t = Seconds;
            if (mode == McControlMode.modeDirectPos)
            {
                Hold(axis, t);
                axis.P0 = axis.Target = value;
            }
            else
                axis.Lay(t, value, 0, 0, value);
            return KsError.errNoError;
        }

        /// <summary>Shifts the axis's positions so that it stands at the position (or moves them by it, relative).</summary>
        public Command SetPositionOffset(Axis axis, double position, bool relative)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (StateOf(axis) == AxisState.axisOffline)
                return Immediate(KsError.errWrongAxisState);
            double shift = relative ? position : position - axis.Position(Seconds);
            Func<double, double> follow = axis.Follow;
            if (follow != null)
                axis.Follow = t => follow(t) + shift;
            axis.P0 += shift;
            axis.Target += shift;
            axis.HomeSwitch += shift;
            axis.Offset += shift;
            return Immediate(KsError.errNoError);
        }

        public Command SetControlMode(Axis axis, McControlMode mode)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (!AvailableControlModes().Contains(mode))
                return Immediate(KsError.errWrongControlMode);
            if (axis.Motion != null && axis.Motion.Busy)
                return Immediate(KsError.errWrongAxisState);
            axis.ControlMode = mode;
            return Immediate(KsError.errNoError);
        }

        /// <summary>
        /// The settings that two ids name: the PLCopen ids (the soft limits and their enables,
        /// the lag monitoring's enable), under which 020's Axis writes them, and the runtime's own (1017/1018,
        /// 1021/1022, 1023), under which it reads them back. Each pair is one setting, kept under its PLCopen id.
        /// </summary>
        private static readonly Dictionary<McAxisParameter, McAxisParameter> SameSetting = new Dictionary<McAxisParameter, McAxisParameter>
        {
            [McAxisParameter.mcSoftwareLimitPositive] = McAxisParameter.mcSoftLimitPositive,
            [McAxisParameter.mcSoftwareLimitNegative] = McAxisParameter.mcSoftLimitNegative,
            [McAxisParameter.mcEnableSoftwareLimitPositive] = McAxisParameter.mcEnableLimitPositive,
            [McAxisParameter.mcEnableSoftwareLimitNegative] = McAxisParameter.mcEnableLimitNegative,
            [McAxisParameter.mcEnableFollowingErrorMonitoring] = McAxisParameter.mcEnablePosLagMonitoring,
        };

        private static McAxisParameter Setting(McAxisParameter parameter) => SameSetting.TryGetValue(parameter, out McAxisParameter kept) ? kept : parameter;

        public Command SetParameter(Axis axis, McAxisParameter parameter, double value)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (parameter == McAxisParameter.mcControlMode)
                return SetControlMode(axis, (McControlMode)(int)value);
            if (parameter == McAxisParameter.mcCancelHome && axis.Plan != null && axis.Plan.Moving == AxisState.axisHoming)
                Abort(axis.Motion.Handle);
            else
                axis.Parameters[Setting(parameter)] = value;
            return Immediate(KsError.errNoError);
        }

        /// <summary>A parameter as last set (under either of its ids); the count-per-unit terms are 1 and the interpolation time the cycle until then.</summary>
        public double GetParameter(Axis axis, McAxisParameter parameter)
        {
            if (parameter == McAxisParameter.mcControlMode)
                return (int)axis.ControlMode;
            if (axis.Parameters.TryGetValue(Setting(parameter), out double value))
                return value;
            if (parameter == McAxisParameter.mcInterpolationTime)
                return CycleTime;
            return parameter == McAxisParameter.mcCountPerUnitNumerator || parameter == McAxisParameter.mcCountPerUnitDenominator
                || parameter == McAxisParameter.mcSecondaryCountPerUnitNumerator || parameter == McAxisParameter.mcSecondaryCountPerUnitDenominator ? 1 : 0;
        }
    }
}
