/*
 * Polls a stopwatch asynchronously until its elapsed time reaches the target, waiting the given
 * interval between checks. It can overshoot by up to about one interval, and it returns at once if
 * the target has already passed.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore 
{
    public static class WatchExtensions
    {
        public static async Task WaitUntil(this Stopwatch watch, double elapsedMillisecond, int waitingIntervalMillisecond)
        {
            while (watch.Elapsed.TotalMilliseconds < elapsedMillisecond)
            {
                await Task.Delay(waitingIntervalMillisecond);
            }
        }
    }
}
