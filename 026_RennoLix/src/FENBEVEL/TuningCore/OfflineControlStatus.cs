using RennoLix.FENBEVEL.AppCore;
using RennoLix.FENBEVEL.Base;
using RennoLix.FENBEVEL.Base.Class;

namespace RennoLix.FENBEVEL.TuningCore
{
    /// <summary>
    /// Control status for an offline axis. Only the set values can be written, each with a change
    /// notification; the actual values, current, second position and following error stay zero.
    /// </summary>
    public class OfflineControlStatus : PropertyChangedBase, IControlStatus
    {
        public double ActualPosition { get; private set; }

        private double _setPosition;
        public double SetPosition { get => _setPosition; set => SetProperty(ref _setPosition, value); }

        public double ActualVelocity { get; private set; }

        private double _setVelocity;
        public double SetVelocity { get => _setVelocity; set => SetProperty(ref _setVelocity, value); }

        public double ActualTorque { get; private set; }

        private double _setTorque;
        public double SetTorque { get => _setTorque; set => SetProperty(ref _setTorque, value); }

        public short ActualCurrent { get; private set; }
        public double SecondPosition { get; }
        public double FollowingError { get; }
    }
}
