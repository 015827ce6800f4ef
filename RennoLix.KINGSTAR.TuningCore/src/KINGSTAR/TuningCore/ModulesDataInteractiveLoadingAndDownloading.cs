/*
 * Applies module data to the configuration, and to the devices when the subsystem is running. When
 * it is stopped, the data is cleared and loaded locally, and the result reports Finished with the
 * same data. When it is started, device matching runs first, and the method stops if the user
 * cancels. The matched data is then loaded and downloaded, either automatically under a progress
 * window or by asking the user. Finally the user is warned when project modules matched different
 * devices or none.
 */
using System.Threading.Tasks;

using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModulesDataInteractiveLoadingAndDownloading : IModulesDataInteractiveLoadingAndDownloading
    {
        private readonly IModulesResetter _modulesResetter;
        private readonly IModulesDataLoader _modulesDataLoader;
        private readonly ISubsystemModel _subsystem;
        private readonly IDeviceMatchingTrigger _deviceMatchingTrigger;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IProgressWindow _progressWindow;

        public ModulesDataInteractiveLoadingAndDownloading(
            IModulesResetter modulesResetter,
            IModulesDataLoader modulesDataLoader,
            ISubsystemModel subsystem,
            IDeviceMatchingTrigger deviceMatchingTrigger,
            IKMessageBoxService kMessageBoxService,
            IProgressWindow progressWindow)
        {
            _modulesResetter = modulesResetter;
            _modulesDataLoader = modulesDataLoader;
            _subsystem = subsystem;
            _deviceMatchingTrigger = deviceMatchingTrigger;
            _kMessageBoxService = kMessageBoxService;
            _progressWindow = progressWindow;
        }

        public async Task<MatchingResult> LoadAndDownloadIfStarted(ModulesData modulesData, bool autoDownload)
        {
            if (_subsystem.Started)
            {
                return await downloadAfterDeviceMatching(modulesData, autoDownload);
            }

            _modulesResetter.Clear();
            await _modulesDataLoader.LoadModulesDataToConfig(modulesData);
            return new MatchingResult(DeviceMatchingEndedBy.Finished, modulesData, false);
        }

        private async Task<MatchingResult> downloadAfterDeviceMatching(ModulesData modulesData, bool autoDownload)
        {
            // Matching runs synchronously and its result carries the module data to use, which is
            // what gets downloaded below instead of the data passed in.
            var matchingResult = _deviceMatchingTrigger.MatchingDevices(modulesData);
            if (matchingResult.EndedBy == DeviceMatchingEndedBy.UserCanceled)
            {
                // Returned before any loading or clearing, so a cancel leaves the module
                // configuration untouched.
                return matchingResult;
            }

            // Only the automatic path shows a progress window; the AskUser path leaves the
            // interaction to the loader.
            if (autoDownload)
            {
                using (_progressWindow.Show(KsLanguage.LAN.CONFIG_AXIS))
                {
                    await _modulesDataLoader.LoadModulesDataAndDownload(matchingResult.ModulesData, DownloadBehavior.Auto);
                }
            }
            else
            {
                await _modulesDataLoader.LoadModulesDataAndDownload(matchingResult.ModulesData, DownloadBehavior.AskUser);
            }

            // Checked after the download, so the reconfigure warning appears once the matched data
            // has been applied.
            if (matchingResult.IsProjectModulesMatchToDifferentOrNone)
            {
                _kMessageBoxService.ShowDialogue(KsLanguage.LAN.PLZ_RECONFIGURE_SWITCHES);
            }

            return matchingResult;
        }
    }
}
