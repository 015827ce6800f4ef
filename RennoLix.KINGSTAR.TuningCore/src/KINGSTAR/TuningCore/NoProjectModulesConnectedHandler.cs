/*
 * Configures axes after connecting when the project has no slave data. Motion defaults are
 * downloaded to the axes, after the user picks a subset if more axes are online than the licence
 * allows.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class NoProjectModulesConnectedHandler : INoProjectModulesConnectedHandler
    {
        private readonly IModules _modules;
        private readonly ILicenseStore _licenseStore;
        private readonly IAxesConnectedHelper _axesConnectedHelper;

        public NoProjectModulesConnectedHandler(IModules modules, ILicenseStore licenseStore, IAxesConnectedHelper axesConnectedHelper)
        {
            _modules = modules;
            _licenseStore = licenseStore;
            _axesConnectedHelper = axesConnectedHelper;
        }

        public async Task<CancelAction> SelectAxesForMotionAndDownloadDefaultSettings()
        {
            // With no axes or no motion licence nothing is configured and connecting continues,
            // since False means not cancelled.
            if (_modules.Axes.Count == 0 || !_licenseStore.CurrentLicenses.IsMotionAxisLicensed)
            {
                return CancelAction.False;
            }

            var axes = default(IEnumerable<AxisCamp>);
            // Example: 3 online axes with a licence for 2 opens the selection dialogue, and
            // cancelling it cancels the connection.
            if (_modules.Axes.Count(a => a.Axis.IsOnline) > _licenseStore.CurrentLicenses.MaxMotionAxisCount)
            {
                var result = _axesConnectedHelper.SelectAxesForMotion(_modules.Axes, _licenseStore.CurrentLicenses.MaxMotionAxisCount);
                if (!result.isSelected)
                {
                    return CancelAction.True;
                }
                axes = result.selectedAxes;
            }
            else
            {
                axes = _modules.Axes;
            }

            await _axesConnectedHelper.SetToDefaultMotionSettingsAndDownload(axes);

            return CancelAction.False;
        }
    }
}
