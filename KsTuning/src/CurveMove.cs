/*
 * Runs one or more relative moves on one axis and records each one with a scope log. Each cycle
 * arms a log that triggers on position crossing just past the set position, sized from an
 * estimated move time plus the dwell. It then runs the move, the dwell, a 500 ms wait and a wait
 * for the log through MotionExecutor. Cycles repeat while CurveRepeat is set, every cycle succeeds
 * and no ProjectClosingMessage has arrived. With CurveReciprocate set, the direction flips after
 * each move by toggling CurveReverse on the shared parameters provider, which GetCurveDistance
 * reads.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace KsTuning
{
    public class CurveMove : ITuningMove
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IAxisModel _axis;
        private readonly List<KsLogVariable> LogVariables;
        private readonly List<KsLogVariable> CurveAndJogVisibleVariables;
        private readonly ICurveParametersProvider _params;
        private readonly IScopeVM _scopeVM;
        private readonly IWindow _mainWindow;

        public CurveMove(IAxisModel axis,
            List<KsLogVariable> logVariables,
            List<KsLogVariable> curveAndJogVisibleVariables,
            ICurveParametersProvider parameters,
            IScopeVM scopeVM,
            IWindow mainWindow)
        {
            _axis = axis;
            LogVariables = logVariables;
            CurveAndJogVisibleVariables = curveAndJogVisibleVariables;
            _params = parameters;
            _scopeVM = scopeVM;
            _mainWindow = mainWindow;
        }

        public async Task Move(CancellationToken token)
        {
            var continueLoop = true;
            // The handler only clears the flag, so a close request ends the loop after the current
            // cycle rather than interrupting it.
            Messenger.Default.Register<ProjectClosingMessage>(this, _ =>
            {
                continueLoop = false;
            });

            do
            {
                KsLogTriggerType startingCurvedirection;
                // The signed distance, after CurveReverse is applied, picks the trigger direction;
                // a zero distance falls to below-limit.
                if (GetCurveDistance() > 0)
                    startingCurvedirection = KsLogTriggerType.logAboveLimit;
                else
                    startingCurvedirection = KsLogTriggerType.logBelowLimit;

                var offset = (startingCurvedirection == KsLogTriggerType.logAboveLimit) ? 0.0001 : -0.0001;

                // The log length is in ms. For example, distance 100 and velocity 50 give
                // |100/50*1.2*1000| = 2400, plus the dwell.
                _scopeVM.LogAxis(_axis.Index,
                              LogVariables,
                              CurveAndJogVisibleVariables,
                               GetEstimatedCurveTime(_params.DistanceInputValue, _params.VelocityInputValue) + _params.CurveDwellInputValue,
                              startingCurvedirection,
                              StatisticsValues.RMS_Torque,
                              KsLogVariable.logInterpolationPosition,
                              _axis.ControlStatus.SetPosition + offset);

                var curveCompletion = await CurveMoveCore(token);
                // A failed or canceled cycle returns false, which stops repeating; a project-closing
                // request that arrived during the cycle is kept.
                continueLoop = continueLoop && curveCompletion;

            } while (_params.CurveRepeat && continueLoop);

            // Stops the last log and then waits for it to finish before the power-off check.
            await _scopeVM.StopLog();

            await _scopeVM.WaitLogDone();

            if (_axis.IsRunning)
            {
                _logger.Info("PowerOff to stop unstable axis");
                await _axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
            }
        }

        private async Task<bool> CurveMoveCore(CancellationToken token)
        {
            // Returns true only when the move, dwell, grace delay and log wait all finish. Any
            // exception gives false, and cancellation runs the second delegate first.
            return await MotionExecutor.ExecuteCancelableAction(async () =>
            {
                await Task.Delay(20, token);

                await RunCurve(token);

                await Task.Delay(_params.CurveDwellInputValue, token);

                await Task.Delay(500, token);

                // Waiting for the log inside the cycle means the next cycle's LogAxis is armed
                // only after this record completes.
                await _scopeVM.WaitLogDone(token);
            },
            async () =>
            {
                _logger.Info("CurveCommand canceled");

                await _scopeVM.StopLog();
                await _axis.Halt(_mainWindow);
            });
        }

        private async Task RunCurve(CancellationToken token)
        {
            // The move is relative with aborting buffer mode, and jerk is 0 when a T-curve is
            // selected. It waits up to 30*1000 ms for done, error or abort while observing the
            // token.
            await _axis.MoveRelative(GetCurveDistance(),
                                            _params.VelocityInputValue,
                                            _params.AccelerationInputValue,
                                            _params.DecelerationInputValue,
                                            _params.IsTCurveSelected ? 0 : _params.JerkInputValue,
                                            McBufferMode.mcAborting).WaitUntilDoneErrorOrAborted(30 * 1000, token);

            // Toggled after the move, so the next cycle's GetCurveDistance and trigger direction
            // are reversed; this writes back to the parameters provider.
            if (_params.CurveReciprocate)
                _params.CurveReverse = !_params.CurveReverse;
        }

        private double GetCurveDistance()
        {
            if (_params.CurveReverse == false)
                return _params.DistanceInputValue;
            else
                return _params.DistanceInputValue * -1;
        }

        /// <summary>
        /// Estimated time in ms with a 20% margin: distance/velocity seconds, times 1.2, times
        /// 1000. Abs drops the sign, and a zero velocity gives Infinity or NaN under double
        /// arithmetic.
        /// </summary>
        public static double GetEstimatedCurveTime(double distance, double velocity) => Math.Abs(distance / velocity * 1.2 * 1000);
    }
}
