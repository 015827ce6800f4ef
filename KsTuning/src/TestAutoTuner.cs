/*
 * Supplies an auto-tuner factory whose tuners ignore every call: Create disregards the axis and
 * loop type and returns a new TestAutoTuner, whose RunTest returns the default AutoTunerResult and
 * whose other methods do nothing.
 */
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.LogicLabx64LibsWrapper;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class TestAutoTunerFactory : IAutoTunerFactory
    {
        public IAutoTuner Create(IAxisModel axis, AutoTunerLoopType looptype)
        {
            return new TestAutoTuner();
        }
    }

    public class TestAutoTuner : IAutoTuner
    {
        public void Cancel()
        {
        }

        public void Reset()
        {
        }

        public AutoTunerResult RunTest(AutoTunerResult lastResult)
        {
            // Ignores lastResult; if AutoTunerResult is a reference type, this returns null.
            return default(AutoTunerResult);
        }

        public void SetParameters(AutoTuningParameters autoTuningParameters)
        {
        }
    }
}
