/*
 * Adapts an AutoTuner to the IAutoTuner interface by translating this namespace's enums, parameter
 * object and result struct into the tuner's own types and back. The constructor builds the single
 * wrapped tuner. SetParameters copies each setting onto its properties. RunTest converts the
 * previous result in, runs the tuner's test and converts its answer out. Cancel and Reset pass
 * straight through.
 */
using System;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Tuning;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.LogicLabx64LibsWrapper
{
    public class AutoTunerAnyCpu : IAutoTuner
    {
        private readonly AutoTuner _tuner64;

        public AutoTunerAnyCpu(IAxis axis, AutoTunerLoopType looptype, double cycleTime, int instance,
            int idealProcessor)
        {
            // The loop type is mapped by member name, so Vel and Tor must exist under the same
            // names in LoopType or construction throws.
            _tuner64 = new AutoTuner(axis, ToEnum<LoopType>(looptype), cycleTime, instance, idealProcessor);
        }

        public void Cancel()
        {
            _tuner64.Cancel();
        }

        public void Reset()
        {
            _tuner64.Reset();
        }

        public void SetParameters(AutoTuningParameters parameters)
        {
            _tuner64.TCurveDistance = parameters.TCurveDistance;
            _tuner64.TCurveVelocity = parameters.TCurveVelocity;
            _tuner64.TCurveAcceleration = parameters.TCurveAcceleration;
            _tuner64.TCurveDeceleration = parameters.TCurveDeceleration;
            _tuner64.TCurveReversed = parameters.TCurveReversed;
            _tuner64.TargetOvershoot = parameters.TargetOvershoot;
            _tuner64.TargetTime = parameters.TargetTime;
            _tuner64.SingleDirection = parameters.SingleDirection;
        }

        public AutoTunerResult RunTest(AutoTunerResult lastResult)
        {
            // The caller's previous result seeds this test, so passing a default struct gives the
            // tuner zeroed counts and false flags.
            var result = _tuner64.RunTest(ToTestResult(lastResult));
            return ToAutoTunerResult(result);
        }

        private AutoTunerResult ToAutoTunerResult(TestResult result)
        {
            return new AutoTunerResult
            {
                Error = result.Error,
                loggedCycles = result.loggedCycles,
                StepOK = result.StepOK,
                TCurveOK = result.TCurveOK,
                TError = ToEnum<AutoTunerError>(result.TError)
            };
        }

        private TestResult ToTestResult(AutoTunerResult result)
        {
            return new TestResult
            {
                Error = result.Error,
                loggedCycles = result.loggedCycles,
                StepOK = result.StepOK,
                TCurveOK = result.TCurveOK,
                TError = ToEnum<TuningError>(result.TError)
            };
        }

        private static T ToEnum<T>(object value)
        {
            // Converts by name through ToString and Enum.Parse, not by numeric value: for example
            // AutoTunerError.Unstable becomes the TuningError member named "Unstable". A name with
            // no match throws ArgumentException, and a null value throws before parsing.
            return (T)Enum.Parse(typeof(T), value.ToString());
        }
    }
}
