/*
 * Decides whether and how the master may connect, and returns the connection type together with a
 * configuration backup. An unknown EtherCAT state or a failed license check yields None with no
 * backup. Otherwise the master's state chooses between a full start and a request to go
 * operational.
 */
using KsLanguage;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PreConnectProcessor : IPreConnectProcessor
    {
        private readonly ISubsystemModel _subsystemInfo;
        private readonly ILicenseStore _licenseStore;
        private readonly IConfigBackupper _configBackupper;
        private readonly ILicenseErrorDialogueService _licenseErrorDialogueService;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IRuntimeConnectionInstanceInfo _runtimeConnectionInstanceInfo;

        public PreConnectProcessor(
            ISubsystemModel subsystemInfo,
            ILicenseStore licenseStore,
            IConfigBackupper configBackupper,
            ILicenseErrorDialogueService licenseErrorDialogueService,
            IKMessageBoxService kMessageBoxService,
            IRuntimeConnectionInstanceInfo runtimeConnectionInstanceInfo)
        {
            _subsystemInfo = subsystemInfo;
            _licenseStore = licenseStore;
            _configBackupper = configBackupper;
            _licenseErrorDialogueService = licenseErrorDialogueService;
            _kMessageBoxService = kMessageBoxService;
            _runtimeConnectionInstanceInfo = runtimeConnectionInstanceInfo;
        }

        public (MasterEcatConnectionType, ConfigStateBackup) CheckConnectableAndBackup()
        {
            // An unknown state is reported as an error with the translated state name, and the
            // check ends before any backup is taken.
            if (_subsystemInfo.State == EthercatState.ecatUnknown)
            {
                _kMessageBoxService.ShowDialogue(LAN.ERROR+". EtherCAT state: "+TranslationHelper.ToTranslation(_subsystemInfo.State));
                return (MasterEcatConnectionType.None, null);
            }

            // The backup is taken before the license check because the check reads the subsystem
            // data from it. The same backup is returned and later handed to the connected handler.
            var backup = _configBackupper.CreateBackup();

            // Licenses are checked against the runtime's KINGSTAR instance. On failure the backup
            // is discarded and None is returned.
            if (!LicenseChecker.CheckLicenses(backup.SubsystemData, _licenseStore, _licenseErrorDialogueService, LAN.BELOW_LICENSES_REQURIED,_runtimeConnectionInstanceInfo.KingStarInstance))
            {
                return (MasterEcatConnectionType.None, null);
            }

            // A stopped master needs a full start; any other state only needs a request to operational.
            return _subsystemInfo.State == EthercatState.ecatOffline
                ? (MasterEcatConnectionType.StartEtherCAT, backup)
                : (MasterEcatConnectionType.RequestStateToOp, backup);
        }
    }
}
