/*
 * Converts cycle times, held as seconds in a double, to counts per second or per millisecond, to
 * milliseconds or whole microseconds and back again. It also builds a translated per-cycle label
 * and flags cycles shorter than one millisecond as needing the high-speed license.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class CycleTimeHelper
    {
        public static List<double> GetDefaultCycleTimes()
        {
            // The default choices run from 100 microseconds to 2 milliseconds, given in seconds.
            return new List<double>() { 0.0001, 0.000125, 0.00025, 0.0005, 0.001, 0.002 };
        }

        public static double GetCycleCountInOneSecond(double cycle)
        {
            return (1 / cycle);
        }

        public static double GetCycleCountInOneMillisecond(double cycle)
        {
            return GetCycleCountInOneSecond(cycle) / 1000.0;
        }

        public static double GetCycleTimeInMilliSecond(double cycle)
        {
            return cycle * 1000;
        }

        public static int GetCycleTimeInMicroSecond(double cycle)
        {
            // The cast drops any fractional part of the product rather than rounding it.
            return (int)(cycle * 1000 * 1000);
        }

        /// <summary>
        /// This method takes the value of IRtssService.CycleTime and returns the cycle time in seconds.
        /// </summary>
        /// <param name="microseconds">IRtssService.CycleTime</param>
        /// <returns></returns>
        public static double GetCycleTimeFromMicroSecond(int microseconds)
        {
            return microseconds / 1000000.0;   
        }

        public static string GetTimeLengthTranslatedText(int cycleTimeMicroseconds)
        {
            // Below 1000 µs the label counts microseconds. Exactly 1000 uses the singular
            // millisecond text. Larger values use integer milliseconds, so 2000 shows 2 and 1500
            // also shows 1.
            if (cycleTimeMicroseconds < 1000) { return string.Format(KsLanguage.LAN.MICROSECONDS_PER_CYCLE, cycleTimeMicroseconds); }

            return string.Format(cycleTimeMicroseconds == 1000? KsLanguage.LAN.MILLISECOND_PER_CYCLE: KsLanguage.LAN.MILLISECONDS_PER_CYCLE, cycleTimeMicroseconds / 1000);
        }

        public static bool IsHighSpeedLicenseRequired(this double cycle)
        {
            // For example, 0.0005 s needs the high-speed license, while 0.001 s does not.
            return cycle < 0.001;
        }

    }
}
