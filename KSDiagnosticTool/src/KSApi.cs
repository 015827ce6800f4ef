/*
 * Connects to a running EtherCAT subsystem through the Local API to read diagnostics and reset
 * errors. WaitForSubsystemCreatedThenInitializeApi polls until the real-time subsystem is started
 * and its runtime mutex is held, then creates the API and sets _apiCreated. GetDiagnosticData
 * polls that flag before reading status, so the two can run on different threads. The status and
 * diagnostics objects are reused for every read.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Threading;

namespace DiagnosticTool
{
    public class KSApi : IKSApi
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IApi _api;

        private readonly int _kingStarInstance;
        private readonly INotifyAppShutdown _notifyAppShutdown;

        bool _apiCreated;

        RennoLix.RTX64.Control.Subsystem _rtxControl = new RennoLix.RTX64.Control.Subsystem();

        private readonly SubsystemDiagnostics _subsystemDiagnostics = new SubsystemDiagnostics();
        private readonly SubsystemStatus _subSystemStatus = new SubsystemStatus();

        public KSApi(int kingStarInstance, INotifyAppShutdown notifyAppShutdown)
        {
            _kingStarInstance = kingStarInstance;
            _notifyAppShutdown = notifyAppShutdown;
        }

        public void WaitForSubsystemCreatedThenInitializeApi()
        {
            // Clearing the flag and disposing the previous API first makes readers wait again
            // while a new API is created.
            _apiCreated = false;

            (_api as RennoLix.KINGSTAR.Local.Api.Api)?.Dispose();
            _api = new RennoLix.KINGSTAR.Local.Api.Api();

            while (true)
            {
                // Shutdown ends the wait with _apiCreated still false.
                if (_notifyAppShutdown.IsShutdownRequested)
                    return;

                if (SubsystemIsRunning())
                {
                    try
                    {
                        // A failed or throwing Create is logged and retried on the next one-second
                        // pass.
                        var r = _api.Create(_kingStarInstance, 0);
                        if (r != KsError.errNoError)
                            _logger.Error("Failed to Create API after ECAT subsystem is running");
                        else
                            break;
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                }

                System.Threading.Thread.Sleep(1000);
            }

            _apiCreated = true;
        }

        public async Task<SubsystemDiagnostics2> GetDiagnosticData()
        {
            // Waits in 50 ms steps. If the flag is still false on the check where i equals 99,
            // about 99 × 50 ms ≈ 5 s after the first check, it throws.
            for (var i = 0; i < 500; i++)
            {
                if (_apiCreated)
                    break;

                if(i==99)
                    throw new Exception("Local.API creation failed");

                await Task.Delay(50);
            }

            // Fills the two reused fields, which are then converted together with the subsystem
            // state.
            var status = _api.GetStatus(_subSystemStatus, _subsystemDiagnostics);

            if (status != KsError.errNoError)
                throw new KsException(status);

            return SubsystemDiagnostics2.Create(_subsystemDiagnostics,_subSystemStatus.State);
        }

        // Reset errors
        public async Task ResetErrors()
        {
            try
            {
                // Writes 0 and then 1 to the same object, waiting up to 5 s for each command. The
                // work runs off the calling thread, and any failure is logged and shown in a
                // message box instead of propagating.
                await Task.Run(() =>
                {
                    var data = new byte[] { 0 };
                    var status = _api.CoeWriteSdoObject(0xFFFF, 0xf200, 0x10, false, data);
                    Run(status, 5);
                    data[0] = 1;
                    status = _api.CoeWriteSdoObject(0xFFFF, 0xf200, 0x10, false, data);
                    Run(status, 5);
                });
            }
            // KsException has to be catched first here because it is a child of Exception
            catch (KsException ksexc)
            {
                _logger.Error(ksexc);
                MessageBox.Show(ksexc.Error.ToTranslation());
            }
            catch (Exception exc)
            {
                _logger.Error(exc);
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Blocks until the command completes or the timeout passes, and turns any reported error
        /// into a KsException.
        /// </summary>
        private void Run(KsCommandStatus commandStatus, int timeoutInSecond)
        {
            var cmdstate = _api.WaitForCommand(timeoutInSecond, true, commandStatus);
            if (cmdstate.ErrorId != KsError.errNoError)
            {
                throw new KsException(cmdstate.ErrorId);
            }
        }

        public bool SubsystemIsRunning()
        {
            if (_rtxControl.State != SubsystemState.STARTED)
                return false;

            // Instance 0 uses the bare mutex name, while for example instance 2 uses the suffix
            // "_2".
            var postfix = _kingStarInstance > 0 ? $"_{_kingStarInstance}" : "";

            var mutex = new RTMutex(false, "KsRuntimeSingleton" + postfix);
            // Failing to acquire the mutex within 10 ms means another holder owns it, which is
            // read as the runtime running. If it was acquired, it is released at once so this
            // check never keeps it.
            var exists = !mutex.WaitOne(10);
            if (!exists)
                mutex.ReleaseMutex();

            mutex.Close();
            mutex.Dispose();

            return exists;
        }
    }
}
