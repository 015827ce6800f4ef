/*
 * Runs a constant-speed jog test on one axis while the scope records it. Move arms a scope log
 * with a position trigger and runs the jog through MotionExecutor, so that cancellation halts the
 * axis and stops the log. After that it stops the log and powers the axis off if it is still
 * running. RunJog jogs at the magnitude of the input velocity, in the direction given by its sign.
 * It waits for the run time and only then checks the jog command for an error.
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
    public class ConstantSpeedMove : ITuningMove
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IAxisModel _axis;
        private readonly List<KsLogVariable> LogVariables;
        private readonly List<KsLogVariable> CurveAndJogVisibleVariables;
        private readonly IConstantSpeedParametersProvider _params;
        private readonly IScopeVM _scopeVM;
        private readonly IWindow _mainWindow;

        public ConstantSpeedMove(IAxisModel axis,
            List<KsLogVariable> logVariables,
            List<KsLogVariable> curveAndJogVisibleVariables,
            IConstantSpeedParametersProvider @params,
            IScopeVM scopeVM,
            IWindow mainWindow)
        {
            _axis = axis;
            LogVariables = logVariables;
            CurveAndJogVisibleVariables = curveAndJogVisibleVariables;
            _params = @params;
            _scopeVM = scopeVM;
            _mainWindow = mainWindow;
        }
        public async Task Move(CancellationToken token)
        {
            // The trigger direction follows the sign of the input velocity. A positive velocity
            // such as 50 triggers above the limit; zero or a negative velocity triggers below it.
            var logTriggerType = _params.SpeedVelocityInputValue > 0 ? KsLogTriggerType.logAboveLimit : KsLogTriggerType.logBelowLimit;
            // The trigger limit sits 0.0001 beyond the current set position in the direction of
            // travel; for example, a set position of 10 gives a limit of 10.0001 for a positive
            // velocity.
            var offset = logTriggerType == KsLogTriggerType.logAboveLimit ? 0.0001 : -0.0001;

            // The log runs for the jog run time, triggers on interpolation position crossing the
            // limit, and reports the RMS torque statistic.
            _scopeVM.LogAxis(_axis.Index,
                              LogVariables,
                              CurveAndJogVisibleVariables,
                              _params.SpeedRunTimeInputValue,
                              logTriggerType,
                              StatisticsValues.RMS_Torque,
                              KsLogVariable.logInterpolationPosition,
                              _axis.ControlStatus.SetPosition + offset);

            // ConstantSpeedMoveCore catches cancellation and every other exception itself, so
            // execution always reaches the StopLog below.
            await ConstantSpeedMoveCore(token);

            await _scopeVM.StopLog();

            // Power-off is the last resort if the axis is still running after the halt, or after a
            // failure that skipped the halt.
            if (_axis.IsRunning)
            {
                _logger.Info("PowerOff to stop unstable axis");
                await _axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
            }
        }

        private async Task ConstantSpeedMoveCore(CancellationToken token)
        {
            // The bool result is not used here; on cancellation, the second delegate stops the log
            // and halts the axis.
            await MotionExecutor.ExecuteCancelableAction(async () =>
            {
                await Task.Delay(20, token);

                await RunJog(token);

                // The jog continues for 500 ms past the run time before the halt is issued.
                await Task.Delay(500, token);

                await _axis.Halt(_mainWindow);
            },
            async () =>
            {
                await _scopeVM.StopLog();
                await _axis.Halt(_mainWindow);
            });
        }

        private async Task RunJog(CancellationToken token)
        {
            _logger.Info("RunJog start");

            // Jog gets the magnitude, and the direction is passed separately from the sign, so -30
            // jogs at 30 in the negative direction. Default acceleration, deceleration and jerk
            // are looked up for that magnitude.
            var velocity = Math.Abs(_params.SpeedVelocityInputValue);

            var jogCmd = _axis.Jog(velocity,
                DefaultMotionParameters.GetDefaultAcceleration(_axis, velocity),
                DefaultMotionParameters.GetDefaultDeceleration(_axis, velocity),
                DefaultMotionParameters.GetDefaultJerk(_axis, velocity),
                _params.SpeedVelocityInputValue > 0 ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection);

            _logger.Info("Wait for SpeedRunTimeInputVal (" + _params.SpeedRunTimeInputValue + " milliseconds)");
            // If the token is canceled, this delay throws TaskCanceledException, which
            // MotionExecutor routes to the halt delegate.
            await Task.Delay(_params.SpeedRunTimeInputValue, token);

            // The error flag is read only after the run time has passed. A KsException thrown here
            // is logged and shown by MotionExecutor, and it skips the cancel delegate.
            if (jogCmd.Error)
            {
                throw new KsException(jogCmd.ErrorId);
            }
        }
    }
}
