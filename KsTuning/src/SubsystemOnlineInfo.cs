/*
 * Turns the model's IsEcatConnectionExists into an online and offline pair for binding.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The subsystem is online while EtherCAT runs on the connected runtime.
    /// </summary>
    public class SubsystemOnlineInfo : PropertyChangedBase, ISubsystemOnlineInfo
    {
        private readonly ISubsystemModel _subsystem;

        public SubsystemOnlineInfo(ISubsystemModel subsystem)
        {
            _subsystem = subsystem;
            // Both values are raised together because IsOffline is the negation of IsOnline;
            // Started is watched as well.
            _subsystem.DoWhenPropertyChanged(() =>
            {
                RaisePropertyChanged(nameof(IsOnline));
                RaisePropertyChanged(nameof(IsOffline));
            }, nameof(ISubsystemModel.IsEcatConnectionExists), nameof(ISubsystemModel.Started));
        }

        public bool IsOnline => _subsystem.IsEcatConnectionExists;
        public bool IsOffline => !IsOnline;
    }
}
