using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// A bus stopped elsewhere: the project keeps its devices and settings, now offline, as after
    /// a disconnect made here.
    /// </summary>
    public class ExternalDisconnect : IExternalDisconnect
    {
        private readonly IConfigBackupper _configBackupper;
        private readonly IConfigReverter _configReverter;

        public ExternalDisconnect(IConfigBackupper configBackupper, IConfigReverter configReverter)
        {
            _configBackupper = configBackupper;
            _configReverter = configReverter;
        }

        public async void OnAxesIoModulesRemovedByOtherOrOpcua()
        {
            await _configReverter.RevertModulesAndDirtyChanges(_configBackupper.CreateBackup());
        }
    }
}
