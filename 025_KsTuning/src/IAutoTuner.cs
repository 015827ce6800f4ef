using RennoLix.FENBEVEL.Base;
using RennoLix.FENBEVEL.TuningCore;

namespace KsTuning
{
  public enum AutoTunerError
  {
    /// <summary>
    /// Test outcome. NoError means the run finished normally.
    /// </summary>
    NoError,
    Unstable,
    Stale
  }

  public enum AutoTunerLoopType
  {
    Vel,
    Tor
  }

  /// <summary>
  /// Result of one test run. It is passed back into RunTest so the next run can continue from it.
  /// </summary>
  public struct AutoTunerResult
  {
    public KsError Error;
    public AutoTunerError TError;
    public int loggedCycles;
    public bool StepOK;
    public bool TCurveOK;
  }

  public interface IAutoTunerFactory
  {
    /// <summary>
    /// Creates a tuner for an axis and a loop type.
    /// </summary>
    IAutoTuner Create(IAxisModel axis, AutoTunerLoopType looptype);
  }

  public interface IAutoTuner
  {
    void Cancel();

    void Reset();
    void SetParameters(AutoTuningParameters autoTuningParameters);

    /// <summary>
    /// Takes the previous result as input. A first call has no previous result to pass.
    /// </summary>
    AutoTunerResult RunTest(AutoTunerResult lastResult);
  }
}
