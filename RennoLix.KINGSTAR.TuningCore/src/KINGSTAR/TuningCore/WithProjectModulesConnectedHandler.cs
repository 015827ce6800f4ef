/*
 * Configures connected modules from the backed-up project data and reports whether the user
 * cancelled. If matching was skipped, the project's dirty state is restored from the backup. Any
 * other outcome that was not cancelled resets and downloads defaults for online motion-mode axes
 * that the loaded data does not contain.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class WithProjectModulesConnectedHandler : IWithProjectModulesConnectedHandler
    {
        private readonly IModulesDataInteractiveLoadingAndDownloading _modulesDataInteractiveLoadingAndDownloading;
        private readonly IProjectDirtyMarker _projectDirtyMarker;
        private readonly IModules _modules;

        public WithProjectModulesConnectedHandler(IModulesDataInteractiveLoadingAndDownloading modulesDataInteractiveLoadingAndDownloading, 
            IProjectDirtyMarker projectDirtyMarker, IModules modules)
        {
            _modulesDataInteractiveLoadingAndDownloading = modulesDataInteractiveLoadingAndDownloading;
            _projectDirtyMarker = projectDirtyMarker;
            _modules = modules;
        }

        public async Task<CancelAction> ConfigureModulesByData(ConfigStateBackup backup)
        {
            var result = await _modulesDataInteractiveLoadingAndDownloading.LoadAndDownloadIfStarted(backup.ModulesData, true);
            if (result.EndedBy == DeviceMatchingEndedBy.UserCanceled)
            {
                return CancelAction.True;
            }

            // When matching was skipped the dirty state saved in the backup is put back and no
            // axes are reset.
            if (result.EndedBy == DeviceMatchingEndedBy.Skipped)
            {
                _projectDirtyMarker.SetDrityState(backup.DirtyState);
            }
            else
            {
                await SetOnlineAxesNotInDataToDefault(result.ModulesData.Axes, _modules.Axes);
            }

            return CancelAction.False;
        }

        public static async Task SetOnlineAxesNotInDataToDefault(List<AxisData> axesData, IEnumerable<AxisCamp> axes)
        {
            var axesInData = axesData.Select(a => a.Index).ToList();
            // Axes are matched by index; for example, data with indexes 0 and 1 plus an online
            // motion-mode axis at index 2 resets only that axis. Axes are downloaded one at a
            // time.
            foreach (var axis in axes.Where(axis => axis.Axis.IsOnline && axis.Axis.IsInMotionMode && !axesInData.Contains(axis.Index)))
            {
                axis.AxisConfig.SetToDefaultValues(axis.Axis);
                await axis.AxisDownloader.DownloadSettings(DialogueOption.PopupErrors);
            }
        }
    }
}
