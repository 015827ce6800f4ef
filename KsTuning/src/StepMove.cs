/*
 * Runs one or more position step tests on one axis and records each one with an immediately
 * triggered scope log. Each cycle arms a log of 1200 ms plus the dwell. Then, through
 * MotionExecutor, it moves the set position by the amplitude, holds for 1000 ms, dwells, waits 500
 * ms and waits for the log. Cycles repeat while StepRepeat is set, each cycle succeeds and no
 * ProjectClosingMessage arrives. StepReciprocate flips StepReverse on the shared parameters after
 * every step.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KScope;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace KsTuning
{
    public class StepMove : ITuningMove
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IAxisModel _axis;
        private readonly List<KsLogVariable> LogVariables;
        private readonly List<KsLogVariable> StepVisibleVariables;
        private readonly IStepParametersProvider _params;
        private readonly IScopeVM _scopeVM;
        private readonly IWindow _mainWindow;

        public StepMove(IAxisModel axis,
            List<KsLogVariable> logVariables,
            List<KsLogVariable> stepVisibleVariables,
            IStepParametersProvider parameters,
            IScopeVM scopeVM,
            IWindow mainWindow)
        {
            _axis = axis;
            LogVariables = logVariables;
            StepVisibleVariables = stepVisibleVariables;
            _params = parameters;
            _scopeVM = scopeVM;
            _mainWindow = mainWindow;
        }

        public async Task Move(CancellationToken token)
        {
            var continueLoop = true;
            // The handler only clears the flag; the cycle in progress runs to its end first.
            Messenger.Default.Register<ProjectClosingMessage>(this, _ =>
            {
                continueLoop = false;
            });

            do
            {
                // The 1200 ms matches the 200 ms lead-in plus the 1000 ms step time, and the dwell
                // is added on top; for example, a dwell of 300 gives 1500 ms.
                _scopeVM.LogAxis(_axis.Index,
                          LogVariables,
                          StepVisibleVariables,
                          1200 + _params.StepDwellInputValue,
                          KsLogTriggerType.logImmediately,
                          StatisticsValues.RMS_Torque);

                var stepCompletion = await StepMoveCore(token);
                // Once a cycle reports false through failure or cancellation, the flag stays false
                // even if later checks would pass.
                continueLoop = continueLoop && stepCompletion;

            } while (_params.StepRepeat && continueLoop);

            // Waits for the last cycle's log before checking whether the axis still needs powering
            // off.
            await _scopeVM.WaitLogDone();

            if (_axis.IsRunning)
            {
                _logger.Info("PowerOff to stop unstable axis");
                await _axis.PowerOffandInvoke(() => { }, true, true, _mainWindow);
            }
        }

        private async Task<bool> StepMoveCore(CancellationToken cancelStep)
        {
            return await MotionExecutor.ExecuteCancelableAction(async () =>
            {
                await Task.Delay(200, cancelStep);

                await RunStep(1000, _params.StepDwellInputValue, cancelStep);

                await Task.Delay(500, cancelStep);

                await _scopeVM.WaitLogDone(cancelStep);
            },
            async () =>
            {
                _logger.Info("StepCommand canceled");
                // On cancellation, the set position is replaced by the current actual position, so
                // the pending step target is dropped.
                _axis.ControlStatus.SetPosition = _axis.ControlStatus.ActualPosition;
                await _scopeVM.StopLog();
            });
        }

        private async Task RunStep(int stepTime, int dwellTime, CancellationToken cancelStep)
        {
            // Returns without stepping if cancellation has already been requested; the caller's
            // next delay then throws and takes the cancel path.
            if (cancelStep.IsCancellationRequested)
            {
                return;
            }

            _logger.Info("RunStep start");

            // Signed amplitude: amplitude 5 with StepReverse set gives -5.
            var distance = _params.StepReverse == false ? _params.AmplitudeInputValue : _params.AmplitudeInputValue * -1;
            // The step is a direct write to the set position, relative to the actual position,
            // with no profiled move; actual 100 and distance -5 give a target of 95.
            _axis.ControlStatus.SetPosition = _axis.ControlStatus.ActualPosition + distance;

            _logger.Info("Wait for stepTime (" + stepTime + " milliseconds)");
            await Task.Delay(stepTime, cancelStep);

            // Flipped between the step and the dwell, so the next cycle steps the other way.
            if (_params.StepReciprocate)
                _params.StepReverse = !_params.StepReverse;

            _logger.Info("Wait for dwellTime (" + dwellTime + " milliseconds)");
            await Task.Delay(dwellTime, cancelStep);
        }
    }
}
