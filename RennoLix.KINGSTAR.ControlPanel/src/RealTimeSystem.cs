/*
 * Presents the real-time subsystem as one observable State and runs the start and stop sequences.
 * updateStatus derives the state: the local starting or stopping flags take priority, and
 * otherwise the cached SimpleState is mapped one to one. It runs again whenever the cache reports
 * a SimpleState change. Start and Stop set their flag, refresh, do the work, clear the flag and
 * refresh again, and they return error text instead of throwing.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class RealTimeSystem : PropertyChangedBase, IRealTimeSystem
    {
        #region Fields

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// If this process is among the blocking processes, it is disconnected rather than killed,
        /// provided the disconnect succeeds.
        /// </summary>
        public const string KINGSTAR_OPCUA_SERVER_PROCESS_NAME = "RennoLix.KINGSTAR.OpcUa.Server";

        private readonly IRtAsyncOperator _rtxOperator;

        private readonly IRtxStatusCache _rtxStatusCache;

        private readonly IKMessageBoxService _kMessageBoxService;

        private readonly IOpcUaServerController _opcUaServerController;

        private bool _isStarting;

        private bool _isStopping;
        #endregion Fields

        #region Constructors and Destructors

        public RealTimeSystem(IRtAsyncOperator rtxOperator, IRtxStatusCache rtxStatusCache, IKMessageBoxService kMessageBoxService, IOpcUaServerController opcUaServerController)
        {
            _rtxOperator = rtxOperator;
            _rtxStatusCache = rtxStatusCache;
            _kMessageBoxService = kMessageBoxService;
            _opcUaServerController = opcUaServerController;

            // The initial state is computed before subscribing, so State is valid right after
            // construction.
            updateStatus();

            _rtxStatusCache.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(RtxStatusCache.SimpleState))
                {
                    updateStatus();
                }
            };
        }

        private void updateStatus()
        {
            // While an operation runs, the flags mask cache updates. For example, if SimpleState
            // changes to Stopped during Start, State still shows Starting until Start finishes.
            if (_isStarting)
            {
                State = RealTimeState.Starting;
                return;
            }

            if (_isStopping)
            {
                State = RealTimeState.Stopping;
                return;
            }

            switch (_rtxStatusCache.SimpleState)
            {
                case SimpleRtxState.Started:
                    State = RealTimeState.Started;
                    break;

                case SimpleRtxState.Stopped:
                    State = RealTimeState.Stopped;
                    break;

                case SimpleRtxState.Error:
                    State = RealTimeState.Error;
                    break;

                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }
        }

        #endregion Constructors and Destructors

        #region Public Properties

        private RealTimeState _state;

        public RealTimeState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        public async Task<string> Start()
        {
            _isStarting = true;
            updateStatus();

            string error = null;

            try
            {
                // The three steps run in order, and the first one that throws skips the rest. That
                // exception is logged and turned into the returned message; null means success.
                await _rtxOperator.Start();
                await _rtxOperator.StartNAL();
                await _rtxOperator.StartTcpipStack();
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                error = ErrorMessageFormatter.GetErrorMessage(e);
            }

            // The flag is cleared on both paths, so State falls back to the cached subsystem
            // state.
            _isStarting = false;
            updateStatus();
            return error;
        }

        public async Task<(string error, CancelAction action)> Stop()
        {
            _isStopping = true;
            updateStatus();

            string error = null;
            CancelAction cancel = CancelAction.False;

            try
            {
                // The count includes this process, so more than one means another control panel is
                // running. The user is told to close it and the stop is cancelled.
                if (Process.GetProcessesByName("RennoLix.KINGSTAR.ControlPanel").Count() > 1)
                {
                    _kMessageBoxService.ShowDialogue(LAN.CLOSE_OTHER_PANEL);
                    cancel = CancelAction.True;
                }
                else if (!await HandleBlockingProcesses())
                {
                    cancel = CancelAction.True;
                }
                else
                {
                    await Task.Delay(70);
                    await _rtxOperator.Stop();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                error = ErrorMessageFormatter.GetErrorMessage(e);
            }

            _isStopping = false;
            updateStatus();

            // error and cancel are independent: a cancelled stop carries no error, and a stop that
            // throws returns CancelAction.False.
            return (error, cancel);
        }

        private async Task<bool> HandleBlockingProcesses()
        {
            // Two lists come back: the processes later handed to the kill step, and all blocking
            // processes, which are shown to the user.
            var (blockingProxyProcesses, allBlockingProcesses) = await RtProcessHelper.GetBlockingProcessAsync("RennoLix.KINGSTAR.ControlPanel");
            if (allBlockingProcesses.Count() == 0)
            {
                return true;
            }

            if (blockingProxyProcesses.Contains(KINGSTAR_OPCUA_SERVER_PROCESS_NAME))
            {
                // When runtime or PLC connections are live, the user must confirm in the dialog;
                // any result other than true aborts the stop.
                if (_opcUaServerController.HasRuntimeOrPlcConnections && new DisconnectFromRTXDialog { Owner = Application.Current.MainWindow }.ShowDialog() != true)
                {
                    return false;
                }

                // Only a successful disconnect removes the server from both lists; otherwise it
                // stays in them and can be killed below.
                if (await _opcUaServerController.DisconnectOpcUaServerFromRTX())
                {
                    blockingProxyProcesses.Remove(KINGSTAR_OPCUA_SERVER_PROCESS_NAME);
                    allBlockingProcesses.Remove(KINGSTAR_OPCUA_SERVER_PROCESS_NAME);
                }
            }

            if (allBlockingProcesses.Count() == 0)
            {
                return true;
            }

            // Answering No aborts the stop. Any other answer kills the processes in
            // blockingProxyProcesses, which may be fewer than the ones listed to the user.
            if (_kMessageBoxService.ShowDialogue(GetKillBlockingProcessesQuestion(allBlockingProcesses), MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return false;
            }

            // The kill runs on a worker thread, so the awaiting caller's thread is not blocked
            // while processes end.
            await Task.Run(() => RtProcessHelper.KillAllBlockingProcesses(blockingProxyProcesses));

            return true;
        }

        /// <summary>
        /// Builds the confirmation text: two warnings, a heading, then one friendly process name
        /// per line.
        /// </summary>
        private static string GetKillBlockingProcessesQuestion(System.Collections.Generic.IEnumerable<string> allBlockingProcesses)
        {
            return LAN.SHUT_DOWN_RTX_WARNING
                + Environment.NewLine
                + Environment.NewLine
                + LAN.FORCE_SHUT_DOWN_RTX_WARNING
                + Environment.NewLine
                + Environment.NewLine
                + LAN.RUNNING_PROCESSES
                + Environment.NewLine
                + string.Join(Environment.NewLine, KsProcessHelper.ToFriendlyNames(allBlockingProcesses));
        }

        #endregion Public Methods and Operators
    }
}
