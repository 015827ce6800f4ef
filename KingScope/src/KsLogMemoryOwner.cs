/*
 * Opens the RTX64 shared memory named for the log as a stream. Also holds log memory constants,
 * among them the ascending divisors of 6000000 that KLogger picks its cycles per update from.
 */
using System.IO;
using System.Linq;

using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Scope
{
    public class KsLogMemoryOwner : ILogMemoryOwner
    {
        public Stream OpenLogMemory()
        {
            return RTSharedMemory.OpenExisting("KSLogSpace");
        }
    }

    public static class LogMemoryInfo
    {
        #region MemoryConfigurations

        private static System.Collections.Generic.List<int> Factor(int number)
        {
            var rt = new System.Collections.Generic.List<int>();

            // Walking down from the square root finds each divisor pair once: 36 gives 6, then 4
            // and 9, 3 and 12, 2 and 18, and 1 and 36.
            for (var i = (int)System.Math.Sqrt(number); i >= 1; i--)
            {
                if (number % i == 0)
                {
                    rt.Add(i);
                    if (i != number / i)
                        rt.Add(number / i);
                }
            }
            return rt;
        }

        public static readonly System.Collections.Generic.IEnumerable<int> FACTOR_OF_MAX_LOG_MEMORY_CYCLES_FOR_UNLIMITED_LOG =
            Factor(6000000).OrderBy(d => d);

        public static readonly int MAX_LOG_MEMORY_SIZE_FOR_UNLIMITED_LOG = 384000008;

        #endregion
    }
}
