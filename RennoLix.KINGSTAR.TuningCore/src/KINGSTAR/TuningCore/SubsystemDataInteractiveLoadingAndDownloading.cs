/*
 * Applies loaded subsystem data to the configuration and downloads it, rolling back to a backup on
 * cancel or failure. Non-module data is loaded first, then connection settings are downloaded if
 * they differ, then module data goes through device matching and download. A cancel at either
 * interactive step reverts only the non-module data and the dirty flag. An exception reverts
 * everything and is rethrown. On success, a message requests motion parameter updates and
 * CancelAction.False is returned.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.Threading.Tasks;

using log4net;
using GalaSoft.MvvmLight.Messaging;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SubsystemDataInteractiveLoadingAndDownloading: ISubsystemDataInteractiveLoadingAndDownloading
    {
        private readonly IDataLoader _dataLoader;
        private readonly IConnectionSettingsInteractiveDownloader _connectionSettingsInteractiveDownloader;
        private readonly IModulesDataInteractiveLoadingAndDownloading _modulesDataInteractiveLoadingAndDownloading;
        private readonly IConfigReverter _configReverter;
        private readonly IModules _modules;
        private readonly IDevicesDisplay _devicesDisplay;

        public SubsystemDataInteractiveLoadingAndDownloading(
            IDataLoader dataLoader,
            IConfigReverter configReverter,
            IModulesDataInteractiveLoadingAndDownloading modulesDataInteractiveLoader,
            IConnectionSettingsInteractiveDownloader connectionSettingsInteractiveDownloader,
            IModules modules,
            IDevicesDisplay devicesDisplay)
        {
            _dataLoader = dataLoader;
            _configReverter = configReverter;
            _modulesDataInteractiveLoadingAndDownloading = modulesDataInteractiveLoader;
            _connectionSettingsInteractiveDownloader = connectionSettingsInteractiveDownloader;
            _modules = modules;
            _devicesDisplay = devicesDisplay;
        }

        public async Task<CancelAction> LoadAndDownload(SubsystemData data, ConfigStateBackup backup)
        {
            try
            {
                return await LoadAndDownloadCore(data, backup);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                // Full revert, including modules, because the failure may come after module data
                // has already been cleared or loaded.
                await _configReverter.RevertAll(backup);
                throw;
            }
        }

        private async Task<CancelAction> LoadAndDownloadCore(SubsystemData data, ConfigStateBackup backup)
        {
            // Applied first, and not undone by either revert path, so it keeps the incoming value
            // even on cancel or failure.
            _devicesDisplay.IsSortByAlias = data.IsSortByAlias;

            _dataLoader.LoadNonModuleDataToConfig(data);

            if (await _connectionSettingsInteractiveDownloader.DownloadIfDifferent() == CancelAction.True)
            {
                // Modules have not been touched at this point, so restoring the non-module part
                // and the dirty flag is enough.
                _configReverter.RevertNonModulesAndDirtyChanges(backup);
                return CancelAction.True;
            }

            var result = await _modulesDataInteractiveLoadingAndDownloading.LoadAndDownloadIfStarted(new ModulesData(data), autoDownload: false);
            if (result.EndedBy == DeviceMatchingEndedBy.UserCanceled)
            {
                // A matching cancel returns before any module loading, so again only the
                // non-module part needs restoring.
                _configReverter.RevertNonModulesAndDirtyChanges(backup);
                return CancelAction.True;
            }

            // Also runs when the subsystem is stopped, since that path reports Finished; only a
            // skipped matching leaves other online axes alone.
            if (result.EndedBy != DeviceMatchingEndedBy.Skipped)
            {
                await WithProjectModulesConnectedHandler.SetOnlineAxesNotInDataToDefault(result.ModulesData.Axes, _modules.Axes);
            }

            // Broadcast on the MVVM Light default messenger to any recipients registered for this
            // message type.
            Messenger.Default.Send(new RequestForUpdatingMotionParameters());
            return CancelAction.False;
        }

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
