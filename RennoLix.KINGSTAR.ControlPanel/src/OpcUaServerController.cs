using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Management;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// Watches the local KINGSTAR OPC UA server: while its process runs, a management session as
    /// the local user reports whether runtime or PLC clients are connected, and closes those
    /// sessions or unloads the server's link to the real-time subsystem on request.
    /// </summary>
    public sealed class OpcUaServerController : PropertyChangedBase, IOpcUaServerController
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int MONITOR_CYCLE_TIME_IN_MS = 1000;

        private readonly object _controllerLock = new object();
        private Controller _controller;
        private bool _isMonitoring;

        public OpcUaServerController()
        {
            // The command is disabled while IsDisconnecting is true.
            DisconnectCommand = new RelayCommand(async () => await DisconnectRuntimeAndPlcConnections(), () => !IsDisconnecting);

            _isMonitoring = true;
            // On app closing the monitor loop ends after its current cycle and then closes the
            // session.
            Messenger.Default.Register<OnAppClosingMessage>(this, _ => StopMonitoringOpcUaServer());
            // A background thread, so it does not keep the process alive.
            new Thread(monitorOpcUaServer) { IsBackground = true }.Start();
        }

        private bool _hasRuntimeOrPlcConnections;
        public bool HasRuntimeOrPlcConnections
        {
            get => _hasRuntimeOrPlcConnections;
            // ConnectionStatus derives from this value, so it is raised too; this setter runs on
            // worker threads.
            private set { if (_hasRuntimeOrPlcConnections == value) return; _hasRuntimeOrPlcConnections = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(ConnectionStatus)); }
        }

        /// <summary>
        /// Null while no client is connected.
        /// </summary>
        public string ConnectionStatus => HasRuntimeOrPlcConnections ? LAN.HAS_RUNTIME_CONNECTIONS : null;

        private bool _isDisconnecting;
        public bool IsDisconnecting
        {
            get => _isDisconnecting;
            private set { if (_isDisconnecting == value) return; _isDisconnecting = value; RaisePropertyChanged(); }
        }

        public ICommand DisconnectCommand { get; }

        public void StopMonitoringOpcUaServer()
        {
            _isMonitoring = false;
        }

        public async Task DisconnectRuntimeAndPlcConnections()
        {
            IsDisconnecting = true;
            await Task.Run(() =>
            {
                // The lock keeps the monitor thread from using _controller at the same time.
                lock (_controllerLock)
                {
                    closeClientSessions();
                    updateStatus();
                }
            });
            IsDisconnecting = false;
        }

        /// <summary>
        /// Closes the clients' sessions and unloads the server's link to the real-time subsystem.
        /// True once the server reports no link.
        /// </summary>
        public async Task<bool> DisconnectOpcUaServerFromRTX()
        {
            IsDisconnecting = true;
            var result = await Task.Run(() =>
            {
                lock (_controllerLock)
                {
                    try
                    {
                        connectIfServerRuns();
                        // With no server process or no session, nothing is closed or unloaded.
                        if (_controller == null || !_controller.Connected) return false;

                        closeClientSessions();
                        // Client sessions are closed before the link is unloaded.
                        _controller.Control.UnloadRtx64();
                        return !_controller.Control.LinkedToRtx;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.ToString());
                        return false;
                    }
                    finally
                    {
                        // Runs on every path, including an early return or an exception.
                        updateStatus();
                    }
                }
            });
            IsDisconnecting = false;
            return result;
        }

        private void monitorOpcUaServer()
        {
            while (_isMonitoring)
            {
                lock (_controllerLock)
                {
                    try
                    {
                        // A failed connect is logged, and the next cycle tries again.
                        connectIfServerRuns();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.ToString());
                    }
                    updateStatus();
                }
                // Sleeps outside the lock, so disconnect requests are not held up during the wait.
                Thread.Sleep(MONITOR_CYCLE_TIME_IN_MS);
            }

            lock (_controllerLock)
            {
                _controller?.Disconnect();
            }
        }

        /// <summary>
        /// Opens the management session when the server's process runs and none is open, and
        /// drops it when the process is gone.
        /// </summary>
        private void connectIfServerRuns()
        {
            if (!Process.GetProcessesByName(RealTimeSystem.KINGSTAR_OPCUA_SERVER_PROCESS_NAME).Any())
            {
                // Only the session is dropped; the Controller object is kept and reconnected
                // later.
                _controller?.Disconnect();
                return;
            }

            if (_controller != null && _controller.Connected) return;

            if (_controller == null) _controller = new Controller();
            // Blocks until connected; both callers run on worker threads holding _controllerLock.
            _controller.Connect(null, UserRole.Local, null).GetAwaiter().GetResult();
        }

        private void closeClientSessions()
        {
            if (_controller == null || !_controller.Connected) return;

            try
            {
                // If this call throws, the PLC sessions are left open until the next call.
                _controller.Control.CloseAllRuntimeConnections();
                _controller.Control.CloseAllPlcConnections();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }

        private void updateStatus()
        {
            var control = _controller != null && _controller.Connected ? _controller.Control : null;
            // No open session counts as no connections.
            HasRuntimeOrPlcConnections = control != null && (control.HasRuntimeClients || control.HasPlcClients);
        }
    }
}
