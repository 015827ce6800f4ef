// Stands in for the EtherCAT runtime's axis groups (the group commands of 004's, 013's and 023's Motion, which 020's
// Group and 013's group function blocks send): the groups are the `group` lines of ksbus.txt (Bus.cs), in their
// order. A group takes axes into its free slots while it does not move. Enabled, with its axes powered, it moves them
// together along a path at the path velocity: in line to the end point (linear moves; inch and direct moves bring
// every axis to its end at once, at the axes' own velocities: the given ones, or the ratio of their maximum
// application velocity); on an arc in the plane of its first two slots, through the auxiliary point (border mode) or
// around it (center mode, the short or the long way), the other slots travelling in line to their end (circular
// moves); a helical move is that arc while the third slot travels Depth, with one more full turn for each Pitch in
// Depth. A jog moves along the velocity vector until a halt or stop; halt and stop brake along the path at their
// deceleration. Relative moves count from where the axes stand, additive ones from the last end point. The path
// coordinate is laid as an axis's profile (Axes.cs), so group commands run, wait behind each other and are aborted as
// single-axis commands are, and GetStatusEx reports the groups with the runtime's other counts. A move is laid in
// the coordinate system it names (Kinematics.cs); spline moves are Splines.cs's.
// GetGroupsStatus answers each group asked for: its state, its slots' positions, velocities and accelerations in the
// axes', the machine's and the product's coordinates, and its path's velocity and acceleration (the set values are
// the actual ones, as GetGroupPosition and GetAxesStatus answer them). A group keeps its parameters (the ACS motion
// profile type and maxima) as last set, 0 until then, and answers them back; a parameter takes effect when it is set,
// in either execution mode, as the axes' do, and the stand-in's moves do not read them. ReleaseGroup takes the group
// out of the runtime's control: its commands are aborted (its axes stand where they are) and it is disabled, keeping
// its axes; EnableGroup takes control again. A group function the stand-in does not serve answers its refusal,
// errFeatureUnavailable, in the command's status where the function has one (SetGroupPathCamSwitch).
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class Group
    {
        public const int SlotCount = 64;
        public string Name;
        /// <summary>The axis index in each slot, -1 for a free slot.</summary>
        public readonly int[] Slots = Enumerable.Repeat(-1, SlotCount).ToArray();
        public bool Enabled;
        public double VelocityFactor = 1;
        /// <summary>The path coordinate (its length travelled), laid as an axis's profile.</summary>
        public readonly Axis Path = new Axis();
        /// <summary>The last end point, where an additive move counts from.</summary>
        public double[] Target;
        /// <summary>The kinematic transform and the cartesian transform set (Kinematics.cs).</summary>
        public McKinType KinType;
        public double[] KinParameters = new double[6], Cartesian = new double[6];
        /// <summary>The splines created on the group, by id (Splines.cs).</summary>
        public readonly Dictionary<int, Spline> Splines = new Dictionary<int, Spline>();
        /// <summary>The group parameters as last set.</summary>
        public readonly Dictionary<McGroupParameter, double> Parameters = new Dictionary<McGroupParameter, double>();
    }

    /// <summary>A path: the slots' positions at a path coordinate from 0 to Length, and its end point.</summary>
    internal class Curve
    {
        public Func<double, double[]> At;
        public double Length;
        public double[] End;
        /// <summary>A path velocity that replaces the command's (inch, direct moves).</summary>
        public double Velocity;

        public static Curve Line(double[] from, double[] to)
        {
            double length = Math.Sqrt(from.Zip(to, (a, b) => (b - a) * (b - a)).Sum());
            return new Curve { Length = length, End = to, At = s => from.Zip(to, (a, b) => length > 0 ? a + (b - a) * Math.Min(s, length) / length : b).ToArray() };
        }
    }

    internal partial class Bus
    {
        public List<Group> Groups = new List<Group>();

        public Group GroupAt(int index) => index >= 0 && index < Groups.Count ? Groups[index] : null;

        private IEnumerable<(int Slot, Axis Axis)> Members(Group group) =>
            Enumerable.Range(0, Group.SlotCount).Where(s => group.Slots[s] >= 0).Select(s => (s, Axes[group.Slots[s]]));

        /// <summary>A value of each slot's axis, 0 for the free slots.</summary>
        public double[] OfSlots(Group group, Func<Axis, double> value)
        {
            double[] values = new double[Group.SlotCount];
            foreach ((int slot, Axis axis) in Members(group))
                values[slot] = value(axis);
            return values;
        }

        private static bool Moving(Group group) => group.Path.Motion != null && group.Path.Motion.Busy;

        /// <summary>Disabled, moving (or locked by a stop, waiting for a trigger) or standing still.</summary>
        public GroupState StateOf(Group group) =>
            !group.Enabled ? GroupState.groupDisabled : Moving(group) ? (GroupState)(int)group.Path.Plan.Moving : GroupState.groupStandStill;

        public KsError AddAxis(Group group, int axis, int slot)
        {
            if (group == null || axis < 0 || axis >= Axes.Count || slot < 0 || slot >= Group.SlotCount || group.Slots[slot] >= 0)
                return KsError.errWrongParameter;
            if (Moving(group))
                return KsError.errWrongGroupState;
            group.Slots[slot] = axis;
            return KsError.errNoError;
        }

        /// <summary>Frees a slot (every slot without one).</summary>
        public KsError RemoveAxis(Group group, int? slot = null)
        {
            if (group == null || slot < 0 || slot >= Group.SlotCount)
                return KsError.errWrongParameter;
            if (Moving(group))
                return KsError.errWrongGroupState;
            for (int i = 0; i < Group.SlotCount; i++)
                if (slot == null || i == slot)
                    group.Slots[i] = -1;
            return KsError.errNoError;
        }

        /// <summary>Enables a group; disabling it aborts its commands.</summary>
        public KsError Enable(Group group, bool enable)
        {
            if (group == null)
                return KsError.errWrongParameter;
            if (!enable)
                foreach (Plan plan in group.Path.Buffered.Concat(new[] { group.Path.Plan }).Where(p => p != null).ToList())
                    Abort(plan.Command.Handle);
            group.Enabled = enable;
            return KsError.errNoError;
        }

        /// <summary>Takes the group out of control: aborts its commands and disables it; it keeps its axes.</summary>
        public KsError ReleaseGroup(Group group) => Enable(group, false);

        /// <summary>Sets a group parameter: the profile type one of McProfileType's, a maximum not below 0.</summary>
        public KsError SetGroupParameter(Group group, McGroupParameter parameter, double value)
        {
            if (group == null || !Enum.IsDefined(typeof(McGroupParameter), parameter))
                return KsError.errWrongParameter;
            bool valid = parameter == McGroupParameter.mcMotionProfileTypeACS
                ? value == Math.Floor(value) && Enum.IsDefined(typeof(McProfileType), (int)value)
                : value >= 0;
            if (!valid)
                return KsError.errWrongParameter;
            group.Parameters[parameter] = value;
            return KsError.errNoError;
        }

        /// <summary>A group parameter as last set, 0 until then.</summary>
        public KsError GetGroupParameter(Group group, McGroupParameter parameter, out double value)
        {
            value = 0;
            if (group == null || !Enum.IsDefined(typeof(McGroupParameter), parameter))
                return KsError.errWrongParameter;
            group.Parameters.TryGetValue(parameter, out value);
            return KsError.errNoError;
        }

        public Command ResetGroup(Group group) =>
            Immediate(group == null ? KsError.errWrongParameter : Moving(group) ? KsError.errWrongGroupState : KsError.errNoError);

        /// <summary>
        /// The answer to a group command that cannot run now, or errNoError: the group enabled, with enough axes, all
        /// powered and none running a command of its own.
        /// </summary>
        private KsError CanMove(Group group, int axes, bool stop = false)
        {
            if (group == null)
                return KsError.errWrongParameter;
            if (!group.Enabled || !stop && StateOf(group) == GroupState.groupLocked)
                return KsError.errWrongGroupState;
            if (Members(group).Count() < axes)
                return KsError.errWrongParameter;
            return Members(group).Any(m => StateOf(m.Axis) == AxisState.axisOffline || StateOf(m.Axis) == AxisState.axisDisabled || m.Axis.Motion != null && m.Axis.Motion.Busy)
                ? KsError.errWrongAxisState : KsError.errNoError;
        }

        /// <summary>
        /// A path move: when it begins, the path is laid in the coordinate system from where the slots stand (and the
        /// last end point), the path coordinate travels its length (or on, for a jog) and the group's axes follow it.
        /// </summary>
        public Command MovePath(Group group, int axes, McBufferMode mode, double velocity, McCoordSystem system, Func<double[], double[], Curve> lay, bool jog = false)
        {
            KsError error = CanMove(group, axes);
            if (error == KsError.errNoError && velocity <= 0)
                error = KsError.errWrongParameter;
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan
            {
                Moving = AxisState.axisDiscreteMotion, Velocity = velocity * group.VelocityFactor,
                Begin = (p, path, t) =>
                {
                    Func<double[], double[]> toSystem = CoordinateMap(group, system, false), toAxes = CoordinateMap(group, system, true);
                    double[] from = OfSlots(group, a => a.Position(t));
                    Curve curve = lay(toSystem(from), toSystem(group.Target ?? from));
                    if (curve.Velocity > 0)
                        p.Velocity = curve.Velocity * group.VelocityFactor;
                    group.Target = toAxes(curve.End);
                    path.Lay(t, 0, 0, 0, 0);
                    path.P0 = 0;
                    if (jog)
                    {
                        path.Lay(t, p.Velocity, 0, 0, p.Velocity);
                        p.Command.InVelocity = true;
                    }
                    else
                        Travel(p, path, t, curve.Length);
                    foreach ((int slot, Axis axis) in Members(group))
                    {
                        axis.Lay(t, 0, 0, 0, 0);
                        axis.Follow = tt => toAxes(curve.At(path.Position(tt)))[slot];
                    }
                },
            };
            return Run(group.Path, mode, plan);
        }

        /// <summary>Brakes the group along its path: halt (a motion command) or stop (which locks the group until it stands).</summary>
        public Command HaltGroup(Group group, double deceleration, McBufferMode mode, bool stop)
        {
            KsError error = deceleration < 0 ? KsError.errWrongParameter : CanMove(group, 0, stop);
            if (error != KsError.errNoError)
                return Immediate(error);
            var plan = new Plan { Moving = stop ? AxisState.axisLocked : AxisState.axisDiscreteMotion, Deceleration = deceleration, Begin = Brake };
            return Run(group.Path, stop ? McBufferMode.mcAborting : mode, plan);
        }

        /// <summary>The arc from where the slots stand through or around the auxiliary point to the end point (see the head of this file).</summary>
        public static Curve Arc(double[] from, double[] aux, double[] end, McCircMode circMode, McCircPathChoice choice, bool helical, double depth, double pitch)
        {
            double cx, cy;
            if (circMode == McCircMode.mcCenter)
            {
                cx = aux[0];
                cy = aux[1];
            }
            else
            {
                // The circle through the start, the auxiliary and the end point.
                double ax = from[0], ay = from[1], bx = aux[0], by = aux[1], ex = end[0], ey = end[1];
                double d = 2 * (ax * (by - ey) + bx * (ey - ay) + ex * (ay - by));
                if (Math.Abs(d) < 1e-12)
                    return null;
                cx = ((ax * ax + ay * ay) * (by - ey) + (bx * bx + by * by) * (ey - ay) + (ex * ex + ey * ey) * (ay - by)) / d;
                cy = ((ax * ax + ay * ay) * (ex - bx) + (bx * bx + by * by) * (ax - ex) + (ex * ex + ey * ey) * (bx - ax)) / d;
            }
            double a0 = Math.Atan2(from[1] - cy, from[0] - cx), a1 = Math.Atan2(end[1] - cy, end[0] - cx);
            double r0 = Math.Sqrt((from[0] - cx) * (from[0] - cx) + (from[1] - cy) * (from[1] - cy));
            double r1 = Math.Sqrt((end[0] - cx) * (end[0] - cx) + (end[1] - cy) * (end[1] - cy));
            Func<double, double> ccw = a => (a % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            double sweep;
            if (circMode == McCircMode.mcCenter)
            {
                sweep = ccw(a1 - a0);
                if (sweep > Math.PI)
                    sweep -= 2 * Math.PI;
                if (choice == McCircPathChoice.mcLongPath)
                    sweep -= Math.Sign(sweep) * 2 * Math.PI;
            }
            else
            {
                double am = Math.Atan2(aux[1] - cy, aux[0] - cx);
                sweep = ccw(am - a0) <= ccw(a1 - a0) ? ccw(a1 - a0) : ccw(a1 - a0) - 2 * Math.PI;
            }
            double[] to = (double[])end.Clone();
            if (helical && pitch > 0)
                sweep += Math.Sign(sweep) * 2 * Math.PI * Math.Floor(Math.Abs(depth) / pitch);
            if (helical)
                to[2] = from[2] + depth;
            double rest = Enumerable.Range(2, Math.Max(0, from.Length - 2)).Sum(i => (to[i] - from[i]) * (to[i] - from[i]));
            double length = Math.Sqrt(Math.Pow((r0 + r1) / 2 * sweep, 2) + rest);
            return new Curve
            {
                Length = length, End = to,
                At = s =>
                {
                    double u = length > 0 ? Math.Min(s, length) / length : 1, angle = a0 + sweep * u, r = r0 + (r1 - r0) * u;
                    double[] position = from.Select((p, i) => p + (to[i] - p) * u).ToArray();
                    position[0] = cx + r * Math.Cos(angle);
                    position[1] = cy + r * Math.Sin(angle);
                    return position;
                },
            };
        }

        /// <summary>A move that brings each slot by its distance at its own velocity, all arriving at once.</summary>
        public static Curve Stepped(double[] from, double[] to, double[] velocities)
        {
            Curve line = Curve.Line(from, to);
            double duration = from.Select((p, i) => Math.Abs(to[i] - p) > 0 ? Math.Abs(to[i] - p) / velocities[i] : 0).Max();
            line.Velocity = duration > 0 ? line.Length / duration : 1;
            return line;
        }

        /// <summary>Shifts the group's axes so that they stand at the positions (or moves them by them, relative).</summary>
        public Command SetGroupPositionOffset(Group group, double[] positions, bool relative)
        {
            if (group == null)
                return Immediate(KsError.errWrongParameter);
            foreach ((int slot, Axis axis) in Members(group).Where(m => m.Slot < positions.Length))
            {
                Command shift = SetPositionOffset(axis, positions[slot], relative);
                if (shift.Error != KsError.errNoError)
                    return shift;
            }
            return Immediate(KsError.errNoError);
        }

        /// <summary>Makes the group wait, in its command queue, until the trigger fires.</summary>
        public Command GroupWaitForTrigger(Group group, int trigger, McBufferMode mode)
        {
            KsError error = trigger < 0 || trigger >= Triggers.Count ? KsError.errWrongParameter : CanMove(group, 0);
            if (error != KsError.errNoError)
                return Immediate(error);
            return Run(group.Path, mode, Waiting(AxisState.axisStandStill, Triggers[trigger]));
        }
    }

    internal partial class K4Link
    {
        /// <summary>The per-slot values of a group command: the count at 12, the values (doubles) from the given place.</summary>
        private static double[] Values(Frame f, int at, int count) =>
            Enumerable.Range(0, Math.Max(0, Math.Min(count, Group.SlotCount))).Select(i => BitConverter.ToDouble(f.Data, at + 8 * i)).ToArray();

        /// <summary>The slots' positions from values given for the first slots, the others where they start.</summary>
        private static double[] Over(double[] start, double[] values, Func<double, double, double> combine) =>
            start.Select((p, i) => i < values.Length ? combine(p, values[i]) : p).ToArray();

        /// <summary>The coordinate system a command gives at the place.</summary>
        private static McCoordSystem SystemAt(Frame f, int at) => (McCoordSystem)BitConverter.ToInt32(f.Data, at);

        private KsError ExecuteGroup(KsFunctions function, Frame f)
        {
            Group group = _bus.GroupAt(f.Int());
            double velocity, deceleration;
            int count;
            double[] values;
            McBufferMode mode;
            McCoordSystem system;
            switch (function)
            {
                case KsFunctions.fctAddAxisToGroup:
                    int axis = f.Int();
                    return _bus.AddAxis(group, axis, f.Int());
                case KsFunctions.fctRemoveAxisFromGroup:
                    return _bus.RemoveAxis(group, f.Int());
                case KsFunctions.fctUngroupAllAxes:
                    return _bus.RemoveAxis(group);
                case KsFunctions.fctEnableGroup:
                case KsFunctions.fctDisableGroup:
                    return _bus.Enable(group, function == KsFunctions.fctEnableGroup);
                case KsFunctions.fctResetGroup:
                    return Answer(f, 12, _bus.ResetGroup(group));
                case KsFunctions.fctSetGroupMotionProfileOverride:
                    velocity = f.Double();
                    if (group == null || velocity <= 0)
                        return KsError.errWrongParameter;
                    group.VelocityFactor = velocity;
                    return KsError.errNoError;
                case KsFunctions.fctSetGroupPositionOffset:
                    // Count, relative, coordinate system, execution mode; the positions from word 21.
                    count = f.Int();
                    bool relative = f.Int() == 1;
                    return Answer(f, 28, _bus.SetGroupPositionOffset(group, Values(f, 84, count), relative));
                case KsFunctions.fctStopGroup:
                case KsFunctions.fctHaltGroup:
                    // Deceleration, jerk, (buffer mode).
                    deceleration = f.Double();
                    f.At += 8;
                    bool stop = function == KsFunctions.fctStopGroup;
                    return Answer(f, stop ? 28 : 32, _bus.HaltGroup(group, deceleration, stop ? McBufferMode.mcAborting : (McBufferMode)f.Int(), stop));
                case KsFunctions.fctJogGroup:
                    // Count, acceleration, deceleration, jerk, coordinate system; the velocities from word 25.
                    values = Values(f, 100, f.Int());
                    double speed = Math.Sqrt(values.Sum(v => v * v));
                    return Answer(f, 44, _bus.MovePath(group, 1, McBufferMode.mcAborting, speed, SystemAt(f, 40), (from, last) =>
                    {
                        double[] direction = Over(new double[from.Length], values, (_, v) => v / speed);
                        return new Curve { Length = double.PositiveInfinity, End = from, At = s => from.Select((p, i) => p + direction[i] * s).ToArray() };
                    }, true));
                case KsFunctions.fctInchGroup:
                    // As a jog, with the distances from word 25 and the velocities from word 152.
                    count = f.Int();
                    values = Values(f, 100, count);
                    double[] velocities = Values(f, 608, count);
                    if (velocities.Where((v, i) => values[i] != 0).Any(v => v <= 0))
                        return Answer(f, 44, Bus.Immediate(KsError.errWrongParameter));
                    return Answer(f, 44, _bus.MovePath(group, 1, McBufferMode.mcAborting, 1, SystemAt(f, 40),
                        (from, last) => Bus.Stepped(from, Over(from, values, (p, d) => p + d), Over(new double[from.Length], velocities, (_, v) => v))));
                case KsFunctions.fctMoveLinearAbsolute:
                case KsFunctions.fctMoveLinearRelative:
                case KsFunctions.fctMoveLinearAdditive:
                case KsFunctions.fctMoveDirectAbsolute:
                case KsFunctions.fctMoveDirectRelative:
                    // Count, velocity (a direct move's velocity ratio), acceleration, deceleration, jerk, coordinate system,
                    // buffer mode, transition mode; the positions or distances from word 29.
                    count = f.Int();
                    velocity = f.Double();
                    f.At = 48;
                    system = (McCoordSystem)f.Int();
                    mode = (McBufferMode)f.Int();
                    values = Values(f, 116, count);
                    bool absolute = function == KsFunctions.fctMoveLinearAbsolute || function == KsFunctions.fctMoveDirectAbsolute;
                    bool additive = function == KsFunctions.fctMoveLinearAdditive;
                    Func<double[], double[], double[]> end = (from, last) => absolute ? Over(from, values, (p, v) => v) : Over(additive ? last : from, values, (p, d) => p + d);
                    if (function == KsFunctions.fctMoveDirectAbsolute || function == KsFunctions.fctMoveDirectRelative)
                    {
                        double[] maximum = group == null ? new double[0] : _bus.OfSlots(group, a => velocity * _bus.GetParameter(a, McAxisParameter.mcMaxVelocityApplication));
                        if (maximum.Where((v, i) => group.Slots[i] >= 0).Any(v => v <= 0))
                            return Answer(f, 60, Bus.Immediate(KsError.errWrongParameter));
                        return Answer(f, 60, _bus.MovePath(group, 1, mode, 1, system, (from, last) => Bus.Stepped(from, end(from, last), maximum)));
                    }
                    return Answer(f, 60, _bus.MovePath(group, 1, mode, velocity, system, (from, last) => Curve.Line(from, end(from, last))));
                case KsFunctions.fctMoveCircularAbsolute:
                case KsFunctions.fctMoveCircularRelative:
                case KsFunctions.fctMoveCircularAdditive:
                case KsFunctions.fctMoveHelicalAbsolute:
                case KsFunctions.fctMoveHelicalRelative:
                case KsFunctions.fctMoveHelicalAdditive:
                    // Circle mode, count, the auxiliary point from word 5 and the end point from word 11 (three
                    // coordinates each), path choice; a helical move's depth and pitch; velocity, acceleration,
                    // deceleration, jerk, coordinate system, buffer mode.
                    var circMode = (McCircMode)f.Int();
                    count = Math.Min(3, f.Int());
                    double[] aux = Values(f, 20, count), endPoint = Values(f, 44, count);
                    f.At = 68;
                    var choice = (McCircPathChoice)f.Int();
                    bool helical = function >= KsFunctions.fctMoveHelicalAbsolute;
                    double depth = helical ? f.Double() : 0, pitch = helical ? f.Double() : 0;
                    velocity = f.Double();
                    f.At += 24;
                    system = (McCoordSystem)f.Int();
                    mode = (McBufferMode)f.Int();
                    int kind = (function - KsFunctions.fctMoveCircularAbsolute) % 3;
                    if (circMode == McCircMode.mcRadius || count < 2)
                        return Answer(f, helical ? 132 : 116, Bus.Immediate(count < 2 ? KsError.errWrongParameter : KsError.errFeatureUnavailable));
                    return Answer(f, helical ? 132 : 116, _bus.MovePath(group, 2, mode, velocity, system, (from, last) =>
                    {
                        double[] origin = kind == 0 ? new double[from.Length] : kind == 1 ? from : last;
                        Curve arc = Bus.Arc(from, Over(origin, aux, (p, v) => p + v), Over(kind == 0 ? from : origin, endPoint, (p, v) => kind == 0 ? v : p + v), circMode, choice, helical, depth, pitch);
                        return arc ?? Curve.Line(from, from);
                    }));
                case KsFunctions.fctGroupWaitForTrigger:
                    int trigger = f.Int();
                    return Answer(f, 20, _bus.GroupWaitForTrigger(group, trigger, (McBufferMode)f.Int()));

                case KsFunctions.fctCreateSpline:
                    // Mode, id, point count, dimension; the status at 28; -1 at 84 when points have no coordinates;
                    // each point's velocity, acceleration, deceleration and jerk from word 26 (12 words apiece), its
                    // coordinates from word 790 (three doubles apiece).
                    var splineMode = (McSplineMode)f.Int();
                    int id = f.Int();
                    count = f.Int();
                    int dimension = f.Int();
                    if (BitConverter.ToInt32(f.Data, 84) == -1)
                        return Answer(f, 28, Bus.Immediate(KsError.errFeatureUnavailable));
                    if (count < 1 || count > 64 || dimension < 1 || dimension > 3)
                        return Answer(f, 28, Bus.Immediate(KsError.errWrongParameter));
                    var spline = new Spline
                    {
                        Mode = splineMode, Dimension = dimension,
                        Points = Enumerable.Range(0, count).Select(i => Values(f, 3160 + 24 * i, dimension)).ToArray(),
                        Profile = Enumerable.Range(0, count).Select(i => Values(f, 104 + 48 * i, 4)).ToArray(),
                    };
                    return Answer(f, 28, Bus.Immediate(_bus.CreateSpline(group, id, spline)));
                case KsFunctions.fctMoveSpline:
                    // Id, coordinate system, buffer mode, transition mode, time; the status at 36.
                    id = f.Int();
                    system = (McCoordSystem)f.Int();
                    mode = (McBufferMode)f.Int();
                    f.At += 4;
                    return Answer(f, 36, _bus.MoveSpline(group, id, system, mode, f.Double()));
                case KsFunctions.fctDeleteSpline:
                    return _bus.DeleteSpline(group, f.Int());

                case KsFunctions.fctSetKinTransform:
                    // Execution mode, the type at 72 and six parameters from 76; the status at 16.
                    var kinType = (McKinType)BitConverter.ToInt32(f.Data, 72);
                    if (group == null || !Enum.IsDefined(typeof(McKinType), kinType))
                        return Answer(f, 16, Bus.Immediate(KsError.errWrongParameter));
                    group.KinType = kinType;
                    group.KinParameters = Values(f, 76, 6);
                    return Answer(f, 16, Bus.Immediate(KsError.errNoError));
                case KsFunctions.fctSetCartesianTransform:
                    // TransX, TransY, TransZ, RotAngle1, RotAngle2, RotAngle3, execution mode; the status at 64.
                    if (group != null)
                        group.Cartesian = Values(f, 12, 6);
                    return Answer(f, 64, Bus.Immediate(group == null ? KsError.errWrongParameter : KsError.errNoError));

                case KsFunctions.fctSetGroupParameter:
                    // Parameter, value, execution mode; the status at 28.
                    var groupParameter = (McGroupParameter)f.Int();
                    return Answer(f, 28, Bus.Immediate(_bus.SetGroupParameter(group, groupParameter, f.Double())));
                case KsFunctions.fctGetGroupParameter:
                    // Parameter; the value at 16.
                    KsError read = _bus.GetGroupParameter(group, (McGroupParameter)f.Int(), out double parameterValue);
                    f.Put(parameterValue);
                    return read;
                case KsFunctions.fctReleaseGroup:
                    return _bus.ReleaseGroup(group);
                case KsFunctions.fctSetGroupPathCamSwitch:
                    // Not served: the refusal in the status at 80.
                    return Answer(f, 80, Bus.Immediate(KsError.errFeatureUnavailable));
            }
            if (group == null)
                return KsError.errWrongParameter;
            double t = Bus.Seconds;
            switch (function)
            {
                case KsFunctions.fctGetGroupConfiguration:
                    int slot = f.Int();
                    if (slot < 0 || slot >= Group.SlotCount)
                        return KsError.errWrongParameter;
                    f.At = 20;
                    f.Put(group.Slots[slot]);
                    return KsError.errNoError;
                case KsFunctions.fctGetGroupPosition:
                    // In the coordinate system at 12; the positions from 24.
                    f.At = 24;
                    foreach (double position in Bus.CoordinateMap(group, SystemAt(f, 12), false)(_bus.OfSlots(group, a => a.Position(t))))
                        f.Put(position);
                    return KsError.errNoError;
                case KsFunctions.fctGetGroupVelocity:
                case KsFunctions.fctGetGroupAcceleration:
                    // In the coordinate system at 12; the path's value at 24, the slots' from 32.
                    bool speed = function == KsFunctions.fctGetGroupVelocity;
                    f.At = 24;
                    f.Put(speed ? group.Path.Velocity(t) : group.Path.Acceleration(t));
                    foreach (double value in Bus.CoordinateMap(group, SystemAt(f, 12), false, true)(_bus.OfSlots(group, a => speed ? a.Velocity(t) : a.Acceleration(t))))
                        f.Put(value);
                    return KsError.errNoError;
                case KsFunctions.fctGetKinTransform:
                    // The type at 12, the parameters from 16.
                    f.At = 12;
                    f.Put((int)group.KinType);
                    foreach (double parameter in group.KinParameters)
                        f.Put(parameter);
                    return KsError.errNoError;
                case KsFunctions.fctGetCartesianTransform:
                    // TransX, TransY, TransZ, RotAngle1, RotAngle2, RotAngle3 from 12.
                    f.At = 12;
                    foreach (double value in group.Cartesian)
                        f.Put(value);
                    return KsError.errNoError;
                case KsFunctions.fctGetGroupState:
                    f.At = 12;
                    f.Put((int)_bus.StateOf(group));
                    return KsError.errNoError;
                case KsFunctions.fctGetGroupError:
                    f.At = 12;
                    f.Put((int)KsError.errNoError);
                    return KsError.errNoError;
            }
            return KsError.errFeatureUnavailable;
        }

        /// <summary>
        /// GetGroupsStatus: the count at 8, the groups' indexes from word 3; each group's record of 986 words from word
        /// 260 on: state, motion error, then doubles from word 262: positions (axes' 64, machine's 14, product's 14)
        /// actual then set, velocities and accelerations likewise (64, 6, 6), then the path's velocity actual and set
        /// and its acceleration actual and set.
        /// </summary>
        private KsError PutGroupsStatus(Frame f)
        {
            const int first = 260 * 4, record = 986 * 4;
            int count = f.Int();
            if (count < 1 || first + (long)count * record > f.Data.Length)
                return KsError.errWrongParameter;
            Group[] groups = Enumerable.Range(0, count).Select(i => _bus.GroupAt(f.Int())).ToArray();
            if (groups.Any(g => g == null))
                return KsError.errWrongParameter;
            double t = Bus.Seconds;
            for (int i = 0; i < count; i++)
            {
                Group group = groups[i];
                f.At = first + record * i;
                f.Put((int)_bus.StateOf(group));
                f.Put(0);
                var quantities = new (Func<Axis, double> Value, bool Vector)[] { (a => a.Position(t), false), (a => a.Velocity(t), true), (a => a.Acceleration(t), true) };
                foreach ((Func<Axis, double> value, bool vector) in quantities)
                {
                    double[] axes = _bus.OfSlots(group, value);
                    Func<McCoordSystem, double[]> inSystem = system => Bus.CoordinateMap(group, system, false, vector)(axes).Take(vector ? 6 : 14).ToArray();
                    double[][] systems = { axes, inSystem(McCoordSystem.mcMachineCoordSystem), inSystem(McCoordSystem.mcProductCoordSystem) };
                    foreach (double[] values in systems.Concat(systems))
                        foreach (double v in values)
                            f.Put(v);
                }
                foreach (double value in new[] { group.Path.Velocity(t), group.Path.Velocity(t), group.Path.Acceleration(t), group.Path.Acceleration(t) })
                    f.Put(value);
            }
            return KsError.errNoError;
        }

        /// <summary>
        /// GetStatusEx: states and counts (slaves, IO modules, axes, groups, cam tables) from 8, each slave's state from
        /// word 12, each IO module's from word 268, each axis's from word 524, each group's from word 780, each cam
        /// table's (1: set) from word 1036; the diagnostics from 15408.
        /// </summary>
        private void PutStatusEx(Frame f)
        {
            int cams = _bus.CamTables.Count == 0 ? 0 : _bus.CamTables.Keys.Max() + 1;
            foreach (int value in new[] { (int)_bus.State, (int)_bus.Requested, _bus.Slaves.Count, _bus.IoModules.Count, _bus.Axes.Count, _bus.Groups.Count, cams })
                f.Put(value);
            int[][] states =
            {
                _bus.Slaves.Select(s => (int)s.State).ToArray(), _bus.IoModules.Select(m => (int)m.State).ToArray(),
                _bus.Axes.Select(a => (int)_bus.StateOf(a)).ToArray(), _bus.Groups.Select(g => (int)_bus.StateOf(g)).ToArray(),
                Enumerable.Range(0, cams).Select(i => _bus.CamTables.ContainsKey(i) ? 1 : 0).ToArray(),
            };
            for (int table = 0; table < states.Length; table++)
                for (int i = 0; i < states[table].Length && i < 256; i++)
                {
                    f.At = (12 + 256 * table + i) * 4;
                    f.Put(states[table][i]);
                }
            PutDiagnostics(f, 15408);
        }
    }
}
