/*
 * Starts, stops and queries the RTX64 real-time subsystem through one shared Subsystem object. To
 * stop, it first stops KINGSTAR instance 0 and then looks up the processes that block the
 * subsystem. Next it asks the OPC UA server, over a control connection, to close its connections
 * and unload RTX64, and polls until that server no longer appears as a proxy process. Real-time
 * blockers that are still running either abort the stop or, when forced, are killed; Stop is then
 * retried up to ten times. Exceptions are printed and turned into ExitCode values.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace KINGSTAR
{
    internal static class RtxHelper
    {
        private static readonly Subsystem _subsystem = new Subsystem();
        private const string KINGSTAR_OPCUA_SERVER_PROCESS_NAME = @"RennoLix.KINGSTAR.OpcUa.Server";

        internal static ExitCode StartSubsystem()
        {
            try
            {
                // Start is skipped when State already reads STARTED, so a second call also returns
                // SUCCESS.
                if (_subsystem.State != SubsystemState.STARTED) _subsystem.Start();
                return ExitCode.SUCCESS;
            }
            catch (Exception ex)
            {
                ErrorPrinter.WriteLine(ex);
                // Any exception from the state read or from Start is printed and mapped to
                // RTX_START_FAILED.
                return ExitCode.RTX_START_FAILED;
            }
        }
        public static ExitCode StopSubsystem(Boolean force)
        {
            try
            {
                // Any StateEx other than STARTED counts as already stopped, so the method returns
                // SUCCESS without touching KINGSTAR.
                if (!SubsystemStarted) return ExitCode.SUCCESS;

                // KINGSTAR instance 0 must stop first; if it fails, its exit code is returned
                // unchanged and the subsystem is left running.
                var result = new KingStarHelper().StopKsSubsystem(0);
                if (result != ExitCode.SUCCESS)
                    return result;

                Thread.Sleep(300);

                (IList<String> allBlockingProcesses, IList<String> realtimeBlockingProcesses) = RtProcessHelper.GetBlockingProcess("KINGSTAR");

                // can disonnect from runtime, rather than forcefully kill the OpcUa server process
                if (allBlockingProcesses.Contains(KINGSTAR_OPCUA_SERVER_PROCESS_NAME)
                    && DisconnectOpcUaServerFromRTX())
                {
                    // The server is dropped from the kill list only when the disconnect succeeded;
                    // realtimeBlockingProcesses is left as returned, and that list alone decides
                    // the branch below.
                    allBlockingProcesses.Remove(KINGSTAR_OPCUA_SERVER_PROCESS_NAME);
                } 

                // With no real-time blockers the stop goes ahead, even if allBlockingProcesses
                // still has entries. With some blockers and force false, their names are printed
                // one per line and RTX_STOP_FAILED is returned.
                if (realtimeBlockingProcesses.Any()) {
                    if (force) {
                        // forcefully kill all realtime processes that are still running
                        RtProcessHelper.KillAllBlockingProcesses(allBlockingProcesses);
                    } 
                    else {
                        ErrorPrinter.WriteLine($"The real-time subsystem cannot be stopped, because one or more real-time (proxy) processes are running:{Environment.NewLine}{String.Join(Environment.NewLine, realtimeBlockingProcesses)}");
                        return ExitCode.RTX_STOP_FAILED;
                    }
                }

                int attempts = 0;
                Exception subSystemStopException = null;

                // Calls Stop until StateEx reads STOPPED or 10 attempts have passed, 300 ms apart
                // (about 3 s). Only the last exception is kept. For example, if the first call
                // throws and the second succeeds, nothing is printed.
                while (_subsystem.StateEx != SubsystemState.STOPPED && attempts < 10)
                {
                    try
                    {
                        _subsystem.Stop();
                    }
                    catch (Exception ex)
                    {
                        subSystemStopException = ex;
                    }

                    attempts++;

                    Thread.Sleep(300);
                }

                if (_subsystem.StateEx != SubsystemState.STOPPED)
                {
                    // subSystemStopException is still null here when no Stop call threw but the
                    // state never reached STOPPED.
                    ErrorPrinter.WriteLine(subSystemStopException);
                    return ExitCode.RTX_STOP_FAILED;
                }

                return ExitCode.SUCCESS;
            }
            catch (Exception ex)
            {
                ErrorPrinter.WriteLine(ex);
                return ExitCode.RTX_STOP_FAILED;
            }
        }
        /// <summary>
        /// Reads StateEx on every access; only STARTED gives true, so any state in between reads as
        /// false.
        /// </summary>
        public static bool SubsystemStarted => _subsystem.StateEx == SubsystemState.STARTED;

        /// <summary>
        /// A state read that throws yields OPERATION_FAILED with null, and the exception is not
        /// passed on to the caller.
        /// </summary>
        public static (ExitCode, bool? started) GetSubsystemStarted()
        {
            try
            {
                return (ExitCode.SUCCESS, SubsystemStarted);
            }
            catch (Exception ex)
            {
                ErrorPrinter.WriteLine(ex);
                return (ExitCode.OPERATION_FAILED, null);
            }
        }
        /// <summary>
        /// Disconnects KS OPCUA Server, since is is also a RTX client, and asks it to unload the 
        /// RTSS library.
        /// Utilizes a polling mechanism, in which the process's existence is continually checked until 
        /// a threshold number of retries are exceeded.
        /// </summary>
        private static bool DisconnectOpcUaServerFromRTX()
        {
            // Runs up to 10 rounds. Each round sends the disconnect request again, waits 100 ms,
            // checks the proxy list and then waits 1 s, so the method gives up after roughly 11 s.
            for (int i = 0; i < 10; i++)
            {
                // A failed connect or command ends the polling at once with false, and the server
                // stays on the kill list.
                if (!DisconnectOpcUaClientsWhoUseRTX())
                    return false;

                Thread.Sleep(100);

                // Poll until process is exited, if running
                if (!CheckIfOpcUaProxyProcess())
                    return true;

                Thread.Sleep(1000);
            }

            return false;
        }
        private static bool DisconnectOpcUaClientsWhoUseRTX()
        {
            var controller = new Controller(120, 60);

            // An exception from connecting or from any control call is caught below and reported
            // as false.
            try
            {

                // Connects as this machine's local user (the server's per-start local key) on port
                // 62567, the role the server lets close sessions and unload; Wait blocks until the
                // connection attempt completes.
                controller.Connect(null, UserRole.Local, null, 62567, "RennoLix/KINGSTAR/OpcUa/Server").Wait();
                // PLC connections and then runtime connections are closed before the server is
                // asked to unload RTX64.
                controller.Control.CloseAllPlcConnections();
                controller.Control.CloseAllRuntimeConnections();
                controller.Control.UnloadRtx64();
                controller.Disconnect();

                return true;
            }
            catch (Exception)
            {
                // client isn't using RTX
                return false;
            }
        }
        /// <summary>
        /// Matches the exact process name; Enumerable.Contains on strings uses the default,
        /// case-sensitive comparison.
        /// </summary>
        private static bool CheckIfOpcUaProxyProcess()
            => RTProcess.EnumerateProxyProcesses().Select(s => s.ProcessName).Contains(KINGSTAR_OPCUA_SERVER_PROCESS_NAME);
    }
}
