/*
 * Drives the master into the EtherCAT operational state when the user asks to connect.
 * SwitchMasterToOp asks the pre-connect processor which path applies. It then either does a full
 * start (download connection settings, then start with a timeout) or only requests the operational
 * state, with a progress window shown during each. Failures are logged and reported in message
 * boxes rather than thrown, so the outcome is read back from the subsystem's Started or State
 * values. Only a successful path reaches the connected handler, which gets the backup taken before
 * connecting.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using KsLanguage;
using System.Reflection;
using log4net;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Connector : IConnector
    {
        private readonly ISubsystemModel _subsystemInfo;
        private readonly IProgressWindow _progressWindow;
        private readonly ISubsystemDownloader _subsystemDownloader;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IPreConnectProcessor _preConnectProcessor;
        private readonly IConnectedHandler _connectedHandler;
        private readonly IConnectionNotFoundDialogueService _connectionNotFoundDialogueService;
        private readonly SubsystemUI _subsystemUI;

        /// <summary>
        /// Timeout in seconds for the retry start after the user accepts the connection-not-found
        /// dialogue; it replaces the caller's timeout for that attempt.
        /// </summary>
        private const int RECONNECT_WITH_SIMULATED_HARDWARE_TIMEOUT = 1;


        public Connector(
            ISubsystemModel subsystemInfo,
            IProgressWindow progressWindow,
            ISubsystemDownloader subsystemDownloader,
            IKMessageBoxService kMessageBoxService,
            IPreConnectProcessor preConnectProcessor,
            IConnectedHandler connectedHandler,
            IConnectionNotFoundDialogueService connectionNotFoundDialogueService,
            SubsystemUI subsystemUI)
        {
            _subsystemInfo = subsystemInfo;
            _progressWindow = progressWindow;
            _subsystemDownloader = subsystemDownloader;
            _kMessageBoxService = kMessageBoxService;
            _preConnectProcessor = preConnectProcessor;
            _connectedHandler = connectedHandler;
            _connectionNotFoundDialogueService = connectionNotFoundDialogueService;
            _subsystemUI = subsystemUI;
        }


        /// <summary>
        /// Returns without calling the connected handler when the check yields None or the chosen
        /// path fails. SDO init commands run only after a full start, not after a state request on
        /// a master that is already started.
        /// </summary>
        public async Task SwitchMasterToOp(int connectionTimeoutSecond)
        {
            var (connectionType, backup) = _preConnectProcessor.CheckConnectableAndBackup();
            switch (connectionType)
            {
                case MasterEcatConnectionType.None:
                    return;
                case MasterEcatConnectionType.StartEtherCAT:
                    var startEcatResult = await StartEcat(connectionTimeoutSecond);
                    if (!startEcatResult) { return; }
                    break;
                case MasterEcatConnectionType.RequestStateToOp:
                    var switchToOpResult = await SwitchToOp();
                    if (!switchToOpResult) { return; }
                    break;
            }

            await _connectedHandler.OnConnected(backup, executeSdoInitCommands: connectionType == MasterEcatConnectionType.StartEtherCAT);
        }

        /// <summary>
        /// Connection settings are downloaded before the start so the start uses them. The result
        /// is read from Started afterwards because StartWithErrorHandling swallows every failure.
        /// </summary>
        private async Task<bool> StartEcat(int connectionTimeoutSecond)
        {
            using (_progressWindow.Show(LAN.CONNECTING_TO_KINGSTAR))
            {
                _subsystemDownloader.DownloadConnectionSettings();

                await StartWithErrorHandling(connectionTimeoutSecond);

                return _subsystemInfo.Started;
            }
        }

        /// <summary>
        /// No error leaves this method. Each one is logged and then either offered as a retry or
        /// shown in two message boxes: the generic failure text first, then the detail.
        /// </summary>
        private async Task StartWithErrorHandling(int connectionTimeoutSecond)
        {
            try
            {
                await _subsystemInfo.StartAsync(connectionTimeoutSecond);
            }
            catch (KsException ksException)
            {
                _logger.Error(ksException);

                // Configuration-mismatch and wrong-device-count errors qualify for a retry only
                // when no axes and no IO modules are requested; otherwise they fall through to the
                // ordinary failure dialogues.
                var shouldReconnectWithSimulatedHardware = ksException.Error == KsError.errConfigurationMismatch ||
                    ksException.Error == KsError.errWrongDeviceCount;
                if (shouldReconnectWithSimulatedHardware)
                {
                    if(_subsystemInfo.RequestedAxisCount == 0 && _subsystemInfo.RequestedIoCount == 0)
                    {
                        var shouldRetry = _connectionNotFoundDialogueService.ShowDialogue(_subsystemUI);

                        if (shouldRetry)
                        {
                            _subsystemDownloader.DownloadConnectionSettings();
                            // The retry recurses with the same handling, so the dialogue can
                            // reappear after each failed attempt until the user declines or the
                            // start succeeds.
                            await StartWithErrorHandling(connectionTimeoutSecond: RECONNECT_WITH_SIMULATED_HARDWARE_TIMEOUT);
                        }
                        // Returning here skips the failure message boxes whether or not the user
                        // chose to retry.
                        return;
                    }
                }
                _kMessageBoxService.ShowDialogue(LAN.CONNECT_FAILED);
                _kMessageBoxService.ShowDialogue(TranslationHelper.ToTranslationWithOriginalValue(ksException.Error));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _kMessageBoxService.ShowDialogue(LAN.CONNECT_FAILED);
                _kMessageBoxService.ShowDialogue(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only if the subsystem reports operational after the request, even when an
        /// exception was caught along the way.
        /// </summary>
        private async Task<bool> SwitchToOp()
        {
            using (_progressWindow.Show(LAN.SWITCHING_MASTER_TO_OP))
            {
                try
                {
                    await _subsystemInfo.RequestState(EthercatState.ecatOP).WaitAsync();
                }
                catch (KsException kex)
                {
                    _logger.Error(kex);
                    _kMessageBoxService.ShowDialogue(TranslationHelper.ToTranslationWithOriginalValue(kex.Error));
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    _kMessageBoxService.ShowDialogue(ex.Message);
                }

                return _subsystemInfo.State == EthercatState.ecatOP;
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
