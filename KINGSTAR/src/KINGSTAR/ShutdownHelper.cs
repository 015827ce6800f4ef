/*
 * Forcibly tears down KINGSTAR and the RTX64 subsystem. It kills two named Windows processes, and
 * then, unless the subsystem is already stopped, kills real-time processes in a fixed order. After
 * that it kills each proxy process except the current one and finally stops the subsystem. Any
 * exception that escapes is printed and reported as NOT_A_VALID_COMMAND.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Diagnostics;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace KINGSTAR
{
    internal static class ShutdownHelper
    {
        public static ExitCode ForceShutdown()
        {
            try {
                ForceShutdownCore();
            }
            catch (Exception ex) {
                ErrorPrinter.WriteLine(ex);
                return ExitCode.NOT_A_VALID_COMMAND;
            }

            return ExitCode.SUCCESS;
        }
        private static void ForceShutdownCore()
        {
            // GetProcessesByName takes names without the .exe extension; an exception from any
            // Kill here aborts the rest of the shutdown.
            foreach(Process ksOpcUaServerProcess in Process.GetProcessesByName("AlOPCUAServer"))
                ksOpcUaServerProcess.Kill();

            // kill KS Control Panel GUI
            foreach(Process ksControlPanelProcess in Process.GetProcessesByName("RennoLix.KINGSTAR.ControlPanel"))
                ksControlPanelProcess.Kill();

            var subsystem = new Subsystem();

            // When the subsystem is already stopped, nothing real-time is killed and Stop is not
            // called.
            if (subsystem.State == SubsystemState.STOPPED)
                return;

            // get all real-time processes
            var allRtProcesses = RTProcess.EnumerateProcesses().Where(s => s != null);

            // first kill 'LLExec_RTX64.rtss'
            var rtssProcess = allRtProcesses
                .SingleOrDefault(s => s.ProcessName.Contains(KsRuntimeConstants.LLExec_RTX64_rtss_path));

            // SingleOrDefault throws when more than one process matches, and that ends the whole
            // shutdown with an error.
            if (rtssProcess is object)
                rtssProcess.Kill();

            // allRtProcesses is a deferred query, so each use runs EnumerateProcesses again.
            var ksRuntimeRtssProcess = allRtProcesses
                .SingleOrDefault(s => s.ProcessName.Contains("KSruntime"));

            if (ksRuntimeRtssProcess is object)
                ksRuntimeRtssProcess.Kill();

            // kill all remaining real-time processes
            foreach (RTProcess process in allRtProcesses) {
                // Skips rttcpip in any letter case, plus the two processes handled above, matched
                // by name ending. InvalidOperationException from Kill is ignored; any other
                // exception ends the shutdown.
                if (!process.ProcessName.ToLower().Contains("rttcpip")
                    && !process.ProcessName.EndsWith("KSruntime.rtss")
                    && !process.ProcessName.EndsWith("LLExec_RTX64.rtss")) {
                    try {
                        process.Kill();
                    }
                    catch (InvalidOperationException) {

                    }
                }
                
            }

            // kill all other proxy processes
            foreach (Process process in RTProcess.EnumerateProxyProcesses()) {
                // Leaves out the running process, so the tool does not kill itself.
                if (process.Id != Process.GetCurrentProcess().Id) {
                    try {
                        process.Kill();
                    } 
                    catch (InvalidOperationException) {

                    }
                }
            }

            // Waits 1 s after the kills before calling Stop; an exception from Stop reaches
            // ForceShutdown.
            Thread.Sleep(1000);
            subsystem.Stop();
        }
    }
}
