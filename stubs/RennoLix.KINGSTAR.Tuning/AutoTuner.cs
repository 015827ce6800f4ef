// Stand-in for the real-time auto-tuner (namespace RennoLix.KINGSTAR.Tuning) that runs inside the
// EtherCAT runtime and that 022's AutoTunerAnyCpu drives: it runs the test move on the axis it is
// given and judges the result from the positions the axis reported while it moved.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Tuning
{
    public enum LoopType
    {
        Vel,
        Tor
    }

    public enum TuningError
    {
        NoError,
        Unstable,
        Stale
    }

    public struct TestResult
    {
        public KsError Error;
        public TuningError TError;
        public int loggedCycles;
        public bool StepOK;
        public bool TCurveOK;
    }

    /// <summary>
    /// One test runs the T-curve move (and the move back unless SingleDirection), sampling the
    /// axis' actual position every cycle. The step is OK when the overshoot past the target stays
    /// within TargetOvershoot (a fraction of the distance); the T-curve is OK when each move ends
    /// within TargetTime seconds. An axis that does not move is Stale; one that ends away from its
    /// target is Unstable.
    /// </summary>
    public class AutoTuner
    {
        private const double SettleTolerance = 0.01;

        private readonly IAxis _axis;
        private readonly TimeSpan _samplePeriod;
        private volatile bool _cancelled;

        public AutoTuner(IAxis axis, LoopType loopType, double cycleTime, int instance, int idealProcessor)
        {
            _axis = axis;
            _samplePeriod = TimeSpan.FromSeconds(Math.Max(cycleTime, 0.001));
        }

        public double TCurveDistance { get; set; }
        public double TCurveVelocity { get; set; }
        public double TCurveAcceleration { get; set; }
        public double TCurveDeceleration { get; set; }
        public bool TCurveReversed { get; set; }
        public double TargetOvershoot { get; set; }
        public double TargetTime { get; set; }
        public bool SingleDirection { get; set; }

        public void Cancel()
        {
            _cancelled = true;
        }

        public void Reset()
        {
            _cancelled = false;
        }

        /// <summary>
        /// The logged cycle count goes on from the previous result's.
        /// </summary>
        public TestResult RunTest(TestResult lastResult)
        {
            var result = new TestResult { Error = KsError.errNoError, TError = TuningError.NoError, StepOK = true, TCurveOK = true, loggedCycles = lastResult.loggedCycles };
            var distance = TCurveReversed ? -TCurveDistance : TCurveDistance;
            var moves = SingleDirection ? new[] { distance } : new[] { distance, -distance };

            foreach (var move in moves)
            {
                var start = _axis.ControlStatus.ActualPosition;
                var target = start + move;
                var samples = new List<double>();
                var watch = Stopwatch.StartNew();
                try
                {
                    var done = _axis.MoveRelative(move, TCurveVelocity, TCurveAcceleration, TCurveDeceleration, 0, McBufferMode.mcAborting).WaitAsync();
                    var limit = TimeSpan.FromSeconds(10 * ExpectedSeconds(Math.Abs(move)) + 1);
                    while (!done.IsCompleted && !_cancelled && watch.Elapsed < limit)
                    {
                        samples.Add(_axis.ControlStatus.ActualPosition);
                        Thread.Sleep(_samplePeriod);
                    }
                    if (_cancelled)
                    {
                        result.Error = KsError.errUserCancelled;
                        break;
                    }
                    if (!done.IsCompleted)
                    {
                        result.Error = KsError.errTimeout;
                        break;
                    }
                    done.GetAwaiter().GetResult();
                }
                catch (KsException e)
                {
                    result.Error = e.Error;
                    break;
                }
                watch.Stop();

                var end = _axis.ControlStatus.ActualPosition;
                samples.Add(end);
                result.loggedCycles += samples.Count;

                if (Math.Abs(end - start) < 1e-9 && move != 0)
                {
                    result.TError = TuningError.Stale;
                    result.StepOK = false;
                    result.TCurveOK = false;
                    break;
                }

                var direction = Math.Sign(move);
                var overshoot = samples.Max(p => (p - target) * direction);
                if (overshoot > TargetOvershoot * Math.Abs(move))
                {
                    result.StepOK = false;
                }
                if (watch.Elapsed.TotalSeconds > TargetTime)
                {
                    result.TCurveOK = false;
                }
                if (Math.Abs(end - target) > SettleTolerance * Math.Abs(move))
                {
                    result.TError = TuningError.Unstable;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Duration of a trapezoidal move of the given length.
        /// </summary>
        private double ExpectedSeconds(double distance)
        {
            if (TCurveVelocity <= 0)
            {
                return 0;
            }
            var ramps = (TCurveAcceleration > 0 ? TCurveVelocity / TCurveAcceleration : 0) + (TCurveDeceleration > 0 ? TCurveVelocity / TCurveDeceleration : 0);
            return distance / TCurveVelocity + ramps;
        }
    }
}
