using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// A bus started elsewhere: the project's device lists are made from its axes and IO modules.
    /// </summary>
    public class ExternalConnect : IExternalConnect
    {
        private readonly IModulesResetter _modulesResetter;
        private readonly IHardwareInfoUpdater _hardwareInfoUpdater;

        public ExternalConnect(IModulesResetter modulesResetter, IHardwareInfoUpdater hardwareInfoUpdater)
        {
            _modulesResetter = modulesResetter;
            _hardwareInfoUpdater = hardwareInfoUpdater;
        }

        public void OnAxesIoModulesCreatedByOtherOrOpcua()
        {
            _modulesResetter.ResetByOnlineModules();
            _hardwareInfoUpdater.UpdateHardwareInfo();
        }
    }
}
