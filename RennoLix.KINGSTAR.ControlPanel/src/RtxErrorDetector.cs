/*
 * Watches three Windows services of the RTX subsystem on a background thread. It raises
 * SubsystemError when they disagree while the subsystem reports itself stopped. Every five seconds
 * it reads each service status. The set counts as consistent when all are running, all readable
 * ones are not running, or none can be read. A mismatch must persist over two checks in a row
 * before the subsystem state is consulted. The loop ends once an OnAppClosingMessage arrives.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Control;
using System;
using System.ServiceProcess;
using System.Threading;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class RtxErrorDetector : IRtxErrorDetector
    {
        private readonly IRtControlSubsystem _controlSubsystem;

        private const string HalExtService = "Rtx_Halext";

        private const string RtxRtssService = "Rtx_Rtss";

        private const string RtxServerService = "Rtx64Server";

        public RtxErrorDetector(IRtControlSubsystem controlSubsystem)
        {
            _controlSubsystem = controlSubsystem;

            _isMonitoringServices = true;
            Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
            {
                _isMonitoringServices = false;
            });

            // Because the thread is a background thread, it does not keep the process alive at
            // exit.
            new Thread(MonitorServices) { IsBackground = true }.Start();
        }

        /// <summary>
        /// ***** monitoring service if not started by UI. ******
        /// If the subsystem is stopped but the services are not consistently
        /// running or stopped, we need to change the app states to Error.
        /// </summary>
        private void MonitorServices()
        {
            // Example: the checks read match, then mismatch, then mismatch. The first mismatch
            // only clears this flag, and the second reaches the subsystem check.
            bool wasExitMannually = true;

            while (_isMonitoringServices)
            {
                Thread.Sleep(5000);// 5s
                if (!_isMonitoringServices) // just for double safe
                {
                    break;
                }

                var hal = GetStateOfService(HalExtService);
                var rtss = GetStateOfService(RtxRtssService);
                var server = GetStateOfService(RtxServerService);

                if (isServicesMatch(hal, rtss, server))
                {
                    wasExitMannually = true;
                    continue;
                }

                if (wasExitMannually)
                {
                    // we cannot immediately check inconsistency because user might only have
                    // exited the process manually so we have to wait again for several seconds
                    // to be sure the services will not restart by the subsystem.
                    wasExitMannually = false;
                    continue;
                }

                // The error is raised only while the subsystem reports STOPPED, and it is raised
                // again on every later cycle while the mismatch lasts.
                if (_controlSubsystem.GetState() == SubsystemState.STOPPED)
                {
                    RaiseSubsystemError();
                }
            }
        }

        private static bool isServicesMatch(ServiceControllerStatus? HalState, ServiceControllerStatus? RtssState, ServiceControllerStatus? RtxServerState)
        { 
            return isAllRunning(HalState, RtssState, RtxServerState) || isAllNotRunning(HalState, RtssState, RtxServerState) || isAllNull(HalState, RtssState, RtxServerState);
        }

        private static bool isAllRunning(ServiceControllerStatus? HalState, ServiceControllerStatus? RtssState, ServiceControllerStatus? RtxServerState)
        {
            return HalState == ServiceControllerStatus.Running && RtssState == ServiceControllerStatus.Running && RtxServerState == ServiceControllerStatus.Running;
        }

        private static bool isAllNotRunning(ServiceControllerStatus? HalState, ServiceControllerStatus? RtssState, ServiceControllerStatus? RtxServerState)
        {
            // Hal and Rtss must be readable here, but the server status may be null. For example,
            // Stopped, Stopped and null counts as consistent.
            return HalState != ServiceControllerStatus.Running && RtssState != ServiceControllerStatus.Running && RtxServerState != ServiceControllerStatus.Running && HalState != null && RtssState != null;
        }

        private static bool isAllNull(ServiceControllerStatus? HalState, ServiceControllerStatus? RtssState, ServiceControllerStatus? RtxServerState)
        {
            // All three unreadable also counts as consistent, so no error is raised in that case.
            return HalState == null && RtssState == null && RtxServerState == null;
        }

        /// <summary>
        /// Returns null whenever constructing, refreshing or reading the service throws, because
        /// every exception is caught.
        /// </summary>
        public static ServiceControllerStatus? GetStateOfService(string serviceName)
        {
            ServiceController sc = null;

            try
            {
                sc = new ServiceController(serviceName);
                sc.Refresh();
                return sc.Status;
            }
            catch (Exception)
            {
                if(sc != null)
                {
                    sc.Dispose();
                }

                return null;
            }
        }

        public event EventHandler SubsystemError;

        private void RaiseSubsystemError()
        {
            SubsystemError?.Invoke(this, new EventArgs());
        }

        private bool _isMonitoringServices;
    }
}
