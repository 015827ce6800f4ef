/*
 * Value types exchanged with IAutoTuner callers. AutoTunerAnyCpu maps these enums to the tuner's
 * own enums by member name, so renaming a member breaks that conversion.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.LogicLabx64LibsWrapper
{
    public struct AutoTunerResult
    {
        public KsError Error;
        public AutoTunerError TError;
        public int loggedCycles;
        public bool StepOK;
        public bool TCurveOK;
    }

    public enum AutoTunerLoopType
    {
        Vel,
        Tor
    }

    public enum AutoTunerError
    {
        NoError,
        Unstable,
        Stale
    }
}
