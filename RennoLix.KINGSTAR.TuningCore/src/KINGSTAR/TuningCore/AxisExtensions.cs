/*
 * Applies default axis configuration and wraps axis stop and power commands so that the main
 * window stops taking input while they run. SetToDefaultValues writes the resolution, unit,
 * modulo, motion-profile, PID and feedback-delay settings through SetConfigAndInput or
 * UpdateTarget.ConfigInput. Halt issues an aborting stop and then calls WaitForStop, which polls
 * the axis state every 50 ms for up to one second. The power helpers switch
 * mainWindow.IsHitTestVisible off around their awaits and back on in finally blocks, so input
 * returns even when the awaited call throws.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class AxisExtensions
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SetToDefaultValues uses this both as the unit denominator and as the modulo value.
        /// </summary>
        public const int DEFAULT_MODULO_VALUE = 360;

        public static void SetToDefaultValues(this IAxisConfig axisConfig, IAxisModel axis)
        {
            axisConfig.Resolution.SetConfigAndInput(axis.Resolution);

            // apply conversion based on resolution
            if (axis.Resolution > 0)
            {
                axisConfig.Unit.Numerator.SetConfigAndInput(axis.Resolution);
                axisConfig.Unit.Denominator.SetConfigAndInput(DEFAULT_MODULO_VALUE);
                axisConfig.UnitConversion.SetConfigAndInput(true);
            }
            // not valid resolution
            else
            {
                axisConfig.UnitConversion.SetConfigAndInput(false);
            }

            axisConfig.ModuloValue.SetConfigAndInput(DEFAULT_MODULO_VALUE);
            // The profile and PID defaults are computed from GetUnitPerRevolutionConfigValue,
            // which is read only after the resolution, unit and modulo writes above.
            axisConfig.UpdateMotionProfileSettings(McProfileSettings.Default(axisConfig.GetUnitPerRevolutionConfigValue()), UpdateTarget.ConfigInput);
            // The boolean selects the PID set: true goes with the velocity defaults and false with
            // the torque defaults.
            axisConfig.UpdatePidSettings(true, McPidSettings.DefaultVelocityPid(axisConfig.GetUnitPerRevolutionConfigValue()), UpdateTarget.ConfigInput);
            axisConfig.UpdatePidSettings(false, McPidSettings.DefaultTorquePid(axisConfig.GetUnitPerRevolutionConfigValue()), UpdateTarget.ConfigInput);

            // The feedback delay is 0 only for a simulated axis whose slave state differs from the
            // enum's default value; every other axis gets 3.
            if (axis.Simulation && axis.SlaveState != default(EthercatState))
            {
                axisConfig.FeedbackDelay.SetConfigAndInput(0d);
            }
            else
            {
                axisConfig.FeedbackDelay.SetConfigAndInput(3d);
            }
        }

        /// <summary>
        /// Stops with the axis's default deceleration and jerk in mcAborting mode, then waits for
        /// motion to end with the UI disabled; a stop that outlasts the wait is only logged.
        /// </summary>
        public static async Task Halt(this IAxisModel axis, IWindow mainWindow)
        {
            _logger.Info("Halt start");
            axis.Halt(DefaultMotionParameters.GetDefaultDeceleration(axis), DefaultMotionParameters.GetDefaultJerk(axis), McBufferMode.mcAborting);
            await WaitForStop(axis, true, mainWindow);
        }

        /// <summary>
        /// Polls every 50 ms for up to 1000 ms until IsMoving reports false. On timeout it logs a
        /// warning and returns normally, so callers cannot tell a timeout from a completed stop.
        /// </summary>
        private static async Task WaitForStop(IAxisModel axis)
        {
            _logger.Info("WaitForStop start");
            var waitTime = 1000;
            while (waitTime > 0)
            {
                if (!axis.State.IsMoving())
                {
                    break;
                }

                await Task.Delay(50);
                waitTime -= 50;
            }

            if (waitTime <= 0)
            {
                _logger.Warn($"WaitForStop timeout ({1000} milliseconds)");
            }

            _logger.Info("WaitForStop end");
        }

        /// <summary>
        /// When disableUi is true, the wait runs inside UiHelper.DisableHitTestAndInvoke with
        /// mainWindow; otherwise it runs directly.
        /// </summary>
        public static async Task WaitForStop(this IAxisModel axis, bool disableUi, IWindow mainWindow)
        {
            if (disableUi)
            {
                await UiHelper.DisableHitTestAndInvoke(async () =>
                {
                    await WaitForStop(axis);
                }, mainWindow);
            }
            else
            {
                await WaitForStop(axis);
            }
        }

        public static async Task PowerAsyncWithHitTestDisabled(this IAxisModel axis, bool enable, bool enablePositive, bool enableNegative, IWindow mainWindow)
        {
            // Returns without touching the window when all three requested power flags already
            // match the axis.
            if (axis.PowerOn == enable && axis.PowerOnNegative == enableNegative && axis.PowerOnPositive == enablePositive)
            {
                return;
            }

            mainWindow.IsHitTestVisible = false;
            try
            {
                // The power task is bounded by AppConfig.PowerAxisTimeoutInMillisecond through
                // WaitAsync.
                await axis.Power(enable, enablePositive, enableNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);
            }
            finally
            {
                mainWindow.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Adapts a synchronous action to the Func&lt;Task&gt; overload by running it and returning
        /// a completed task.
        /// </summary>
        public static async Task PowerOffandInvoke(this IAxisModel axis, Action action, bool restorePowerStatus, bool bockUIWhenInvoking, IWindow mainWindow)
        {
            await PowerOffandInvoke(axis, () =>
            {
                action();
                return Task.CompletedTask;
            }, restorePowerStatus, bockUIWhenInvoking, mainWindow);
        }

        public static async Task PowerOffandInvoke(this IAxisModel axis, Func<Task> action, bool restorePowerStatus, bool bockUIWhenInvoking, IWindow mainWindow)
        {
            if (bockUIWhenInvoking)
            {
                mainWindow.IsHitTestVisible = false;
            }

            try
            {
                // The power flags are captured before powering off, so the same positive and
                // negative enable combination can be applied again afterwards.
                var poweredOn = axis.PowerOn;
                var enablePositive = axis.PowerOnPositive;
                var enableNegative = axis.PowerOnNegative;

                if (axis.PowerOn)
                {
                    await axis.PowerAsync(false, false, false);
                }

                await action();

                // Power is restored only when restorePowerStatus is set and the axis was on
                // beforehand. If the action throws, this step is skipped and the axis stays off,
                // but the finally block still re-enables the window when bockUIWhenInvoking is
                // set.
                if (restorePowerStatus && poweredOn)
                {
                    await axis.PowerAsync(poweredOn, enablePositive, enableNegative);
                }
            }
            finally
            {
                if (bockUIWhenInvoking)
                {
                    mainWindow.IsHitTestVisible = true;
                }
            }
        }
    }
}
