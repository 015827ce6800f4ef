/*
 * Lists RTX64 proxy processes other than the current one, and real-time processes other than
 * RTX64Nal.rtss and RtTcpip.rtss. An async variant runs the same search on the thread pool.
 * KillAllBlockingProcesses ends the named proxies and every real-time process outside the two
 * exclusions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class RtProcessHelper
    {
        public static (IList<string> blockingProxyProcess, IList<string> blockingProcesses) GetBlockingProcess(string currentProxyProcessName)
        {
            // The queries are deferred, so the proxy query is evaluated once for the first list
            // and again inside the union.
            var blockingProxyProcesses = RTProcess.EnumerateProxyProcesses().Select(b => b.ProcessName).Where(b => b != currentProxyProcessName);
            var blockingProcesses = RTProcess.EnumerateProcesses()
                                             .Where(b => b != null)
                                             .Select(b => b.ProcessName)
                                             .Select(b => Path.GetFileName(b))
                                             .Where(b => b != "RTX64Nal.rtss" && b != "RtTcpip.rtss");
            // Example: proxies A and B with current A give ["B"]; adding real-time process
            // C:\x\foo.rtss makes the second list ["B", "foo.rtss"], with Union removing
            // duplicates.
            return (blockingProxyProcesses.ToList(), blockingProxyProcesses.Union(blockingProcesses).ToList());
        }
        public static async Task<(IList<string> blockingProxyProcess, IList<string> blockingProcesses)> GetBlockingProcessAsync(string currentProxyProcessName)
        {
            IEnumerable<string> blockingProxyProcesses = new List<string>();
            IEnumerable<string> allBlockingProcesses = new List<string>();
            // The search runs on a thread-pool thread so the caller's thread stays free, and the
            // results are copied into new lists afterwards.
            await Task.Run(() =>
            {
                (IList<string> blockingProxyProcess, IList<string> blockingProcesses) = GetBlockingProcess(currentProxyProcessName);
                blockingProxyProcesses = blockingProxyProcess;
                allBlockingProcesses = blockingProcesses;
            });
            return (blockingProxyProcesses.ToList(), allBlockingProcesses.ToList());
        }
        public static void KillAllBlockingProcesses(IEnumerable<string> blockingProxyProcesses)
        {
            foreach (var p in blockingProxyProcesses)
            {
                // Only the first Windows process matching each name is killed.
                var x = Process.GetProcessesByName(p).FirstOrDefault();
                if (x != null)
                {
                    x.Kill();
                }
            }
            // Here the exclusions match the full process name by suffix rather than by exact file
            // name.
            var blockingProcesses = RTProcess.EnumerateProcesses().Where(b => b != null && !(b.ProcessName.EndsWith("RTX64Nal.rtss") || b.ProcessName.EndsWith("RtTcpip.rtss")));
            foreach (var bp in blockingProcesses)
            {
                bp.Kill();
            }
        }
    }
}
