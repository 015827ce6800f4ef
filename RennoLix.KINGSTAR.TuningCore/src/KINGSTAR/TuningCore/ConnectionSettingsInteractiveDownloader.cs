/*
 * Sends changed connection settings to the subsystem, asking the user first when the subsystem is
 * running. DownloadIfDifferent returns CancelAction.False in three cases: nothing differs, the
 * subsystem is stopped (it downloads directly), or the user agrees to disconnect. Only a declined
 * dialogue yields CancelAction.True. Disconnecting powers off each online axis that is on, stops
 * the subsystem and then downloads, all while a progress window is shown.
 */
using System.Threading.Tasks;

using log4net;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ConnectionSettingsInteractiveDownloader : IConnectionSettingsInteractiveDownloader
    {
        private readonly IModules _modules;
        private readonly ISubsystemModel _subsystem;
        private readonly SubsystemUI _subsystemUI;
        private readonly ISubsystemDownloader _subsystemDonwloader;
        private readonly IProgressWindow _progressWindow;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IConnectionStatusDownloadDialogueService _connectionStatusDownloadDialogueService;

        public ConnectionSettingsInteractiveDownloader(
            IModules modules,
            ISubsystemModel subsystem,
            SubsystemUI subsystemUI,
            ISubsystemDownloader subsystemDonwloader,
            IKMessageBoxService kMessageBoxService,
            IConnectionStatusDownloadDialogueService connectionStatusDownloadDialogueService,
            IProgressWindow progressWindow)
        {
            _modules = modules;
            _subsystem = subsystem;
            _subsystemUI = subsystemUI;
            _subsystemDonwloader = subsystemDonwloader;
            _kMessageBoxService = kMessageBoxService;
            _connectionStatusDownloadDialogueService = connectionStatusDownloadDialogueService;
            _progressWindow = progressWindow;
        }

        public async Task<CancelAction> DownloadIfDifferent()
        {
            // With no difference between edited and current settings there is nothing to download,
            // and the caller may go on.
            if (!_subsystemUI.IsDiff)
            {
                return CancelAction.False;
            }

            if (!_subsystem.Started)
            {
                _subsystemDonwloader.DownloadConnectionSettings();
                return CancelAction.False;
            }

            // True means the user accepted disconnecting and downloading; false cancels the
            // caller's whole operation.
            if (_connectionStatusDownloadDialogueService.ShowDialogue())
            {
                await disconnectAndDownloadConnectionSettings();
                return CancelAction.False;
            }

            return CancelAction.True;
        }

        private async Task disconnectAndDownloadConnectionSettings()
        {
            // The progress window is disposed when the block ends, including when the rethrown
            // stop failure leaves it.
            using (_progressWindow.Show(KsLanguage.LAN.DISCONNECTING_FROM_KINGSTAR))
            {
                foreach (var axis in _modules.GetOnlineAxes())
                {
                    if (axis.PowerOn)
                    {
                        // Power-offs are awaited one axis at a time, each bounded by
                        // AppConfig.PowerAxisTimeoutInMillisecond, before the next axis is
                        // handled.
                        await axis.Power(false, false, false).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, false);
                    }
                }
                try
                {
                    await _subsystem.StopAsync();
                }
                catch (Base.Class.KsException ex)
                {
                    _logger.Error(ex.ToString());
                    _kMessageBoxService.ShowDialogue(ex.Error.ToTranslationWithOriginalValue());
                    // Rethrown after logging and showing the translated error, so the download
                    // below is skipped and the caller sees the failure.
                    throw;
                }

                _subsystemDonwloader.DownloadConnectionSettings();
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
