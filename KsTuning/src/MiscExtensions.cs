/*
 * Provides async polling helpers and small extensions for motion work. They wait for a scope to
 * stop logging or for a motion command to become inactive, classify axis status, compare unit
 * conversions and print doubles without exponent notation. Both waits poll every 50 ms with
 * Task.Delay, but the log wait only logs a warning on timeout while the command wait throws.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using KScope;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public static class MiscExtensions
    {
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This custom format has a long run of optional digits after the point, so 1E-05 prints as
        /// "0.00001" and 2.5 as "2.5", with no scientific notation and no trailing zeros.
        /// </summary>
        private const string DoubleFixedPoint = "0.###################################################################################################################################################################################################################################################################################################################################################";
        public static async Task WaitLogDone(this ScopeVM scopeVM, int timedOutMilliSecond = Int32.MaxValue)
        {
            await WaitLogDone(scopeVM, CancellationToken.None, timedOutMilliSecond);
        }

        public static async Task WaitLogDone(this ScopeVM scopeVM, CancellationToken token, int timedOutMilliSecond = Int32.MaxValue)
        {
            _logger.Info("WaitLogDone start");
            // Each pass sleeps 50 ms before checking, so the wait always lasts at least 50 ms.
            // With a 120 ms limit the counter goes 70, 20, -30, and the loop stops after three
            // passes, about 150 ms. The default Int32.MaxValue gives a limit of roughly 24.8 days,
            // and a limit of zero or less skips the loop and logs the timeout at once.
            while (timedOutMilliSecond > 0)
            {
                await Task.Delay(50);

                if (!scopeVM.IsLogging)
                {
                    break;
                }

                // Cancellation is checked only while logging is still on, and it throws
                // TaskCanceledException instead of returning.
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

        public static bool IsMoving(this MC_AxisStatus state)
        {
            // Only these five statuses count as moving, and every other status returns false.
            return state == MC_AxisStatus.Accelerating || state == MC_AxisStatus.Homing || state == MC_AxisStatus.ConstantVelocity
                || state == MC_AxisStatus.Decelerating || state == MC_AxisStatus.Stopping;
        }

        /// <summary>
        /// Wait until MotionCommand is inactive, which means command is completed or aborted.
        /// </summary>
        public static async Task WaitUntilInactive(this MotionCommand command, CancellationToken token)
        {
            _logger.Info("WaitUntilInactive (motion command) start");
            const int checkInterval = 50;
            const int timeout = 10 * 1000;
            int timeLimit = timeout;

            // Active is checked before each delay, and once 200 delays of 50 ms (10 s) bring the
            // counter to 0, the method throws. Cancelling the token makes Task.Delay throw.
            while (timeLimit > 0)
            {
                if (!command.Active)
                {
                    break;
                }

                await Task.Delay(checkInterval, token);
                timeLimit -= checkInterval;
            }

            if (timeLimit <= 0)
            {
                throw new Exception(string.Format("Waiting for {0} to complete exceeds {1} milliseconds.", command.ToString(), timeout));
            }
        }

        public static bool EqualWith(this UnitConversion thisUnit, UnitConversion unit)
        {
            // Two conversions are equal only when all four fields match, including Enable, so two
            // disabled conversions with different ratios are still unequal.
            return thisUnit.Numerator == unit.Numerator
                && thisUnit.Denominator == unit.Denominator
                && thisUnit.Reverse == unit.Reverse
                && thisUnit.Enable == unit.Enable;
        }

        public static string ToFixedPointString(this double value)
        {
            return value.ToString(DoubleFixedPoint);
        }
    }
}
