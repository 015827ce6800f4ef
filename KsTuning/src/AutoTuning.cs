/*
 * Adapts a tunable axis to the auto-tuner interface. Each RunTest starts or repeats a tuning
 * command on the axis, blocks until it ends and copies its outcome into an AutoTunerResult.
 * SetParameters must come before the first RunTest, which reads the stored parameters to build the
 * command; Reset drops the command so the next run builds a fresh one.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.LogicLabx64LibsWrapper;
using RennoLix.KINGSTAR.TuningCore;
using ITunable = RennoLix.KINGSTAR.Base.Class.ITunable;

namespace KsTuning
{
    public class AutoTunerFactory : IAutoTunerFactory
    {
        /// <summary>
        /// The axis is passed on as the ITunable that the tuner drives.
        /// </summary>
        public IAutoTuner Create(IAxisModel axis, AutoTunerLoopType loopType)
        {
            return new AutoTunerImplement(axis, loopType);
        }
    }

    public class AutoTunerImplement:IAutoTuner
    {
        private readonly ITunable _tunable;
        private readonly AutoTunerLoopType _loopType;

        private AutoTuningParameters _tuningParameters;
        private ITuningCommand _tuningCmd;
        public AutoTunerImplement(ITunable tunable,AutoTunerLoopType loopType)
        {
            _tunable = tunable;
            _loopType = loopType;
        }

        public void SetParameters(AutoTuningParameters autoTuningParameters)
        {
            _tuningParameters = autoTuningParameters;
        }

        /// <summary>
        /// Blocks the calling thread until the command finishes. A failure while waiting is
        /// swallowed, so the outcome is read from the command's error id instead.
        /// </summary>
        public AutoTunerResult RunTest(AutoTunerResult lastResult)
        {
            if (_tuningCmd == null)
            {
                // Only the first run after construction or Reset builds a command, and the loop
                // type goes over as its integer value.
                _tuningCmd = _tunable.Tune(
                    (int) _loopType, 
                    _tuningParameters.SingleDirection, 
                    _tuningParameters.TCurveReversed,
                    _tuningParameters.TCurveDistance, 
                    _tuningParameters.TCurveVelocity, 
                    _tuningParameters.TCurveAcceleration,
                    _tuningParameters.TCurveDeceleration, 
                    _tuningParameters.TargetOvershoot, 
                    _tuningParameters.TargetTime);
            }
            else
            {
                _tuningCmd.RunTest();
            }
            try
            {
                _tuningCmd.WaitAsync().Wait();
            }
            catch (Exception)
            {
                //ignored
            }
            return new AutoTunerResult
            {
                Error = _tuningCmd.ErrorId,
                TError = GetTError(_tuningCmd.ErrorId),
                loggedCycles = _tuningCmd.LoggedCycles,
                StepOK = _tuningCmd.StepOK,
                TCurveOK = _tuningCmd.TCurveOK
            };
        }

        /// <summary>
        /// Maps only the unstable, stale and no-error codes. Any other code is thrown as a
        /// KsException, so RunTest can still throw after the wait.
        /// </summary>
        private AutoTunerError GetTError(KsError error)
        {
            switch (error)
            {
                case KsError.errUnstableTuning:
                    return AutoTunerError.Unstable;
                case KsError.errStaleTuning:
                    return AutoTunerError.Stale;
                case KsError.errNoError:
                    return AutoTunerError.NoError;
                default:
                    throw new KsException(error);
            }
        }

        /// <summary>
        /// Needs a command created by an earlier RunTest and not cleared by Reset.
        /// </summary>
        public void Cancel()
        {
            _tuningCmd.Abort();
        }

        public void Reset()
        {
            _tuningCmd = null;
        }
    }
}
