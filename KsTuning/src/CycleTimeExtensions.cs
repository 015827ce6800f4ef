/*
 * Maps each supported CycleTime member to its frequency and to its period in microseconds; both
 * switches cover the same six members and throw for any other.
 */
using System;
using RennoLix.KINGSTAR.API;

namespace KsTuning
{
    public static class CycleTimeExtensions
    {
        /// <summary>
        /// Returns cycles per second, which equals 1,000,000 divided by the period, e.g. 125 µs
        /// gives 8000 and 2000 µs gives 500.
        /// </summary>
        public static double GetCyclePerSecond(this CycleTime cycle)
        {
            switch (cycle)
            {
                case CycleTime.Cycle_100us:
                    return 10000;
                case CycleTime.Cycle_125us:
                    return 8000;
                case CycleTime.Cycle_2000us:
                    return 500;
                case CycleTime.Cycle_250us:
                    return 4000;
                case CycleTime.Cycle_500us:
                    return 2000;
                case CycleTime.Cycle_1000us:
                    return 1000;

                default:
                    throw new Exception("not supported cycle time");
            }
        }

        /// <summary>
        /// This switch must stay in step with GetCyclePerSecond so that, for every listed member,
        /// the two results multiply to 1,000,000.
        /// </summary>
        public static double ToMicroseconds(this CycleTime cycle)
        {
            switch (cycle)
            {
                case CycleTime.Cycle_100us:
                    return 100;
                case CycleTime.Cycle_125us:
                    return 125;
                case CycleTime.Cycle_2000us:
                    return 2000;
                case CycleTime.Cycle_250us:
                    return 250;
                case CycleTime.Cycle_500us:
                    return 500;
                case CycleTime.Cycle_1000us:
                    return 1000;

                default:
                    throw new Exception("not supported cycle time");
            }
        }
    }
}
