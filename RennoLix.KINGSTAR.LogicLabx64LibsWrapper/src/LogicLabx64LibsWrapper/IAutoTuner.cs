/*
 * Contract for a tuner that takes settings, runs one test per call seeded with the last result,
 * and can be cancelled or reset.
 */
namespace RennoLix.KINGSTAR.LogicLabx64LibsWrapper
{
    public interface IAutoTuner
    {
        void Cancel();
        void Reset();
        void SetParameters(AutoTuningParameters autoTuningParameters);
        AutoTunerResult RunTest(AutoTunerResult lastResult);
    }
}
