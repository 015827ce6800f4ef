/*
 * Small async polling helpers and value conversions used across the tuning code: waiting for a
 * scope to stop logging, testing whether an axis state counts as motion, waiting for a motion
 * command to finish, and formatting a double without exponent notation. Both waits poll in 50 ms
 * steps and count down a remaining-time value instead of using timers.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KScope;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class MiscExtensions
    {
        /// <summary>
        /// A custom format with one required integer digit and a long run of optional decimals, so
        /// trailing zeros are dropped and no exponent form is produced.
        /// </summary>
        private const string DoubleFixedPoint = "0.###################################################################################################################################################################################################################################################################################################################################################";
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static async Task WaitLogDone(this IScopeVM scopeVM, int timedOutMilliSecond = int.MaxValue)
        {
            // A default CancellationToken is never cancelled, so only the timeout or IsLogging can
            // end this wait. The default timeout of int.MaxValue leaves it effectively unbounded.
            await WaitLogDone(scopeVM, new CancellationToken(), timedOutMilliSecond);
        }

        public static async Task WaitLogDone(this IScopeVM scopeVM, CancellationToken token, int timedOutMilliSecond = int.MaxValue)
        {
            _logger.Info("WaitLogDone start");
            while (timedOutMilliSecond > 0)
            {
                // The delay comes before the first check, so the wait always lasts at least 50 ms.
                // IsLogging is checked before cancellation, so a finished log wins over a cancel
                // request made in the same step.
                await Task.Delay(50);
                if (!scopeVM.IsLogging)
                {
                    break;
                }

                if (token.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                timedOutMilliSecond -= 50;
            }

            if (timedOutMilliSecond <= 0)
            {
                _logger.Warn("WaitLogDone timeout");
            }

            _logger.Info("WaitLogDone end");
        }

        public static bool IsMoving(this AxisState state)
        {
            // Five states count as moving, axisLocked among them; every other state returns false.
            return state == AxisState.axisHoming
                || state == AxisState.axisLocked
                || state == AxisState.axisDiscreteMotion
                || state == AxisState.axisSynchronizedMotion
                || state == AxisState.axisContinuousMotion;
        }

        /// <summary>
        /// A cancel request comes out of Task.Delay as TaskCanceledException. Error takes
        /// precedence over the timeout, and an aborted command returns normally. With a timeout of
        /// 0 or less, polling is skipped and the method throws the timeout exception unless Error
        /// is already set.
        /// </summary>
        public static async Task WaitUntilDoneErrorOrAborted(this IKsCommand command, int millisecondsTimeout, CancellationToken token)
        {
            _logger.Info($"WaitUntilDoneOrError (motion command) start");
            var waitTime = millisecondsTimeout;
            while (waitTime > 0)
            {
                if (command.Done || command.Error || command.CommandAborted)
                {
                    break;
                }
                await Task.Delay(50, token);
                waitTime -= 50;
            }

            if (command.Error)
            {
                throw new KsException(command.ErrorId);
            }
            else if (waitTime <= 0)
            {
                throw new Exception($"Waiting for {command} to complete exceeds {millisecondsTimeout} milliseconds.");
            }
        }

        public static string ToFixedPointString(this double value)
        {
            return value.ToString(DoubleFixedPoint);
        }
    }
}
