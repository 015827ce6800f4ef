/*
 * Disconnects from KINGSTAR behind a progress window. It snapshots the configuration, powers off
 * axes running in a motion mode, stops the subsystem, and then reverts modules and unsaved changes
 * to the snapshot. A failed stop is shown to the user, while power-off failures are only logged.
 */
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Disconnector : IDisconnector
    {
        private readonly IProgressWindow _progressWindow;
        private readonly ISubsystemModel _subsystemInfo;
        private readonly IKMessageBoxService _kMessageBoxService;

        private readonly IConfigBackupper _configBackupper;
        private readonly IConfigReverter _configReverter;

        public Disconnector(
            IProgressWindow progressWindow, 
            ISubsystemModel subsystemInfo, 
            IKMessageBoxService kMessageBoxService,
            IConfigBackupper configBackupper,
            IConfigReverter configReverter)
        {
            _progressWindow = progressWindow;
            _subsystemInfo = subsystemInfo;
            _kMessageBoxService = kMessageBoxService;
            _configBackupper = configBackupper;
            _configReverter = configReverter;
        }

        public async Task DisconnectFromKingStar()
        {
            using (_progressWindow.Show(LAN.DISCONNECTING_FROM_KINGSTAR))
            {
                // The backup is taken before any axis is powered off or the subsystem is stopped,
                // so the revert at the end restores the state seen on entry.
                var backup = _configBackupper.CreateBackup();
                // One try wraps the whole loop, so a KsException from one axis skips power-off for
                // every axis after it; the stop still runs.
                try
                {
                    foreach (var axis in _subsystemInfo.Axes)
                    {
                        if (axis.PowerOn && axis.ControlMode.IsMotionMode())
                        {
                            await axis.Power(false, false, false).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, false);
                        }
                    }
                }
                catch (KsException kex)
                {
                        _logger.Error(kex.ToString());
                }

                try
                {
                    await _subsystemInfo.StopAsync();
                }
                catch (KsException kex)
                {
                    _logger.Error(kex.ToString());
                    _kMessageBoxService.ShowDialogue(TranslationHelper.ToTranslationWithOriginalValue(kex.Error));
                }

                // This also runs after a failed stop, because that KsException is caught above.
                // Other exception types propagate and skip the revert.
                await _configReverter.RevertModulesAndDirtyChanges(backup);
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
