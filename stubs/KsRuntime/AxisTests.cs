// Stands in for the EtherCAT runtime's test and tuning commands on an axis: TestAxis drives the axis at a set point
// of its velocity or torque mode until the command is halted or aborted, SetAxisTorque is the set point of the direct
// torque mode, and TuneAxisPid runs the T-curve moves of an auto-tuning as one command in the tuned loop's PID mode,
// ramped at their acceleration and deceleration and judged by the target time in seconds (it computes no gains: the
// loop's gain parameters keep what was set). A torque drives the load at the velocity at
// which its friction takes that torque, as the data log reckons the torque (Log.cs): one per mille of the rated
// torque for each 1000 units/s, so the axis's torque reads back the torque set.
using System;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        private static readonly McControlMode[] VelocityModes = { McControlMode.modeDirectVel, McControlMode.modePidVel, McControlMode.modeMasterIntVel };
        private static readonly McControlMode[] TorqueModes = { McControlMode.modeDirectTor, McControlMode.modePidTor, McControlMode.modeMasterIntTor };

        /// <summary>The velocity (units per second) at which the load takes a torque (per mille of the rated torque).</summary>
        public static double VelocityAt(double torque) => torque * 1000;

        /// <summary>The torque the axis's motion takes at the time t: per mille for each 1000 units/s and each 1000 units/s².</summary>
        public static double TorqueOf(Axis axis, double t) => (axis.Velocity(t) + axis.Acceleration(t)) / 1000;

        /// <summary>A set point in the direct torque mode: the drive moves at the velocity the torque takes.</summary>
        public KsError SetTorque(Axis axis, double torque) => SetPoint(axis, McControlMode.modeDirectTor, VelocityAt(torque));

        /// <summary>
        /// Drives a powered, standing axis at the amplitude as the set point of its velocity mode (a velocity) or torque
        /// mode (a torque) until the command is halted or aborted.
        /// </summary>
        public Command Test(Axis axis, double amplitude)
        {
            bool torque = axis != null && TorqueModes.Contains(axis.ControlMode);
            KsError error = axis == null ? KsError.errWrongParameter
                : StateOf(axis) != AxisState.axisStandStill ? KsError.errWrongAxisState
                : !torque && !VelocityModes.Contains(axis.ControlMode) ? KsError.errWrongControlMode
                : KsError.errNoError;
            if (error != KsError.errNoError)
                return Immediate(error);
            double velocity = torque ? VelocityAt(amplitude) : amplitude;
            var plan = new Plan
            {
                Moving = AxisState.axisContinuousMotion, Velocity = velocity,
                Begin = (p, a, t) =>
                {
                    a.Lay(t, p.Velocity, 0, 0, p.Velocity);
                    a.Target = a.P0;
                },
            };
            return Run(axis, McBufferMode.mcAborting, plan);
        }

        /// <summary>
        /// Auto-tunes the velocity (loop type 0) or torque (1) loop of a powered, standing axis: switches it to that
        /// loop's PID mode and travels the T-curve's distance, backwards when reversed, and back again unless in a
        /// single direction, each move from a stand at the acceleration up to its velocity (or as near as the distance
        /// lets it) and to a stand at the deceleration (a ramp of 0 is at once); done when the axis stands again, with
        /// its result: the cycles it ran, the step OK (the moves do not overshoot) and the T-curve OK when each move
        /// ends within the target time (seconds).
        /// </summary>
        public Command Tune(Axis axis, int loopType, bool singleDirection, bool reversed, double distance, double velocity, double acceleration,
                            double deceleration, double overshoot, double time)
        {
            KsError error = axis == null || loopType < 0 || loopType > 1 || distance <= 0 || velocity <= 0 || acceleration < 0 || deceleration < 0
                || overshoot < 0 || time <= 0 ? KsError.errWrongParameter
                : StateOf(axis) != AxisState.axisStandStill ? KsError.errWrongAxisState
                : SetControlMode(axis, loopType == 0 ? McControlMode.modePidVel : McControlMode.modePidTor).Error;
            if (error != KsError.errNoError)
                return Immediate(error);
            double ramps = (acceleration > 0 ? 1 / acceleration : 0) + (deceleration > 0 ? 1 / deceleration : 0);
            double peak = Math.Min(velocity, Math.Sqrt(2 * distance / ramps)), up = acceleration > 0 ? peak / acceleration : 0;
            double down = deceleration > 0 ? peak / deceleration : 0, move = distance / peak + (up + down) / 2, sign = reversed ? -1 : 1;
            double Along(double d) => peak * (d - up / 2) + acceleration * Math.Pow(Math.Max(0, up - d), 2) / 2
                - deceleration * Math.Pow(Math.Max(0, d - move + down), 2) / 2;
            var plan = new Plan
            {
                Moving = AxisState.axisDiscreteMotion, Position = distance, Velocity = velocity,
                Begin = (p, a, t) =>
                {
                    double from = a.Position(t), total = singleDirection ? move : 2 * move;
                    a.Lay(t, 0, 0, 0, 0);
                    a.Follow = tt =>
                    {
                        double d = Math.Max(0, Math.Min(tt - t, total));
                        return from + sign * (d <= move ? Along(d) : distance - Along(d - move));
                    };
                    p.EndsAt = t + total;
                    p.Command.Value = new[] { (int)Math.Round(total / CycleTime), 1, move <= time ? 1 : 0 }.SelectMany(BitConverter.GetBytes).ToArray();
                    p.Command.ValueLength = 12;
                },
                End = Hold,
            };
            return Run(axis, McBufferMode.mcAborting, plan);
        }
    }

    internal partial class K4Link
    {
        /// <summary>TuneAxisPid, which the API sends by number.</summary>
        private const KsFunctions FctTuneAxisPid = (KsFunctions)131140;

        /// <summary>
        /// TuneAxisPid's arguments after the axis: loop type, single direction and T-curve reversed (4 bytes each), the
        /// T-curve's distance, velocity, acceleration and deceleration, the target overshoot and settling time (seconds;
        /// doubles from 24); the status at 72, once done followed by the result (cycles, step OK and T-curve OK, 4 bytes each).
        /// </summary>
        private KsError TuneAxisPid(Axis axis, Frame f)
        {
            int loopType = f.Int();
            bool singleDirection = f.Int() == 1, reversed = f.Int() == 1;
            double distance = f.Double(), velocity = f.Double(), acceleration = f.Double(), deceleration = f.Double(), overshoot = f.Double(), time = f.Double();
            return Answer(f, 72, _bus.Tune(axis, loopType, singleDirection, reversed, distance, velocity, acceleration, deceleration, overshoot, time));
        }
    }
}
