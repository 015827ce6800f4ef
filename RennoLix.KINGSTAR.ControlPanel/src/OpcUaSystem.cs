/*
 * Reports whether the OPC UA server process is running, and starts or kills it.
 * IsOpcUaServerExists is refreshed at construction, every 500 ms on a thread-pool loop until the
 * app-closing message, and after each start or stop. StartOpcUA and StopOpcUA return null on
 * success and the exception message on failure.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class OpcUaSystem : PropertyChangedBase, IOpcUaSystem
    {
        private static readonly log4net.ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRtAsyncOperator _rtxOperator;
        private readonly IPlcSystem _plcSystem;
        private readonly IRtNetwork _network;

        private bool _updateStatusPeriodically;

        private bool _isOpcUaServerExists;
        public bool IsOpcUaServerExists { get => _isOpcUaServerExists; private set { if (_isOpcUaServerExists == value) return; _isOpcUaServerExists = value; RaisePropertyChanged(); } }

        public OpcUaSystem(IRtAsyncOperator rtxOperator, IPlcSystem plcSystem, IRtNetwork network)
        {
            _rtxOperator = rtxOperator;
            _plcSystem = plcSystem;
            _network = network;

            updateStatus();

            // status updating thread
            _updateStatusPeriodically = true;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
            {
                _updateStatusPeriodically = false;
            });
            Task.Run(async () =>
            {
                while (_updateStatusPeriodically)
                {
                    updateStatus();
                    await Task.Delay(500).ConfigureAwait(false);
                }
            }
            );
        }

        private void updateStatus()
        {
            // True only while the PLC is Started and a process with the server name exists; a
            // server running while the PLC is in any other state reads as false.
            IsOpcUaServerExists = (_plcSystem.State == ToggleState.Started) && System.Diagnostics.Process.GetProcessesByName(Constants.OPC_UA_SERVER_NAME).Count() > 0;
        }

        public async Task<string> StartOpcUA()
        {
            // If the server is already running, nothing is launched and success is reported.
            if (System.Diagnostics.Process.GetProcessesByName(Constants.OPC_UA_SERVER_NAME).Count() > 0)
            {
                return null;
            }
            try
            {
                // Launched hidden from the PLC bin directory. Success here means only that the
                // process started, not that the server is ready.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = Constants.OPC_UA_SERVER_PATH,
                    WorkingDirectory = Constants.PLC_Bin_Dir,
                    WindowStyle = ProcessWindowStyle.Hidden
                });

                // give it some time to start
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                updateStatus();
                return ex.Message;
            }
            updateStatus();
            return null;
        }

        public async Task<string> StopOpcUA()
        {
            try
            {
                // Kills every process with the server name off the calling thread. The first Kill
                // that throws ends the loop, and its message is returned.
                await Task.Run(() =>
                {
                    foreach (Process p in Process.GetProcessesByName(Constants.OPC_UA_SERVER_NAME))
                    {
                        p.Kill();
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                updateStatus();
                return ex.Message;
            }
            updateStatus();
            return null;
        }

    }
}
