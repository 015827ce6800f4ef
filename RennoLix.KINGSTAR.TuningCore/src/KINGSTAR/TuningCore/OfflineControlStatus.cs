/*
 * Exposes position, velocity and torque setpoints through IControlStatus, each stored in a backing
 * field and assigned via the base class's Set helper, alongside actual readings that only this
 * class can assign.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class OfflineControlStatus : PropertyChangedBase, IControlStatus
    {
        public double ActualPosition { get; private set; }

        private double _setPosition;
        public double SetPosition { get => _setPosition; set => Set(ref _setPosition, value); }

        public double ActualVelocity { get; private set; }

        private double _setVelocity;
        public double SetVelocity { get => _setVelocity; set => Set(ref _setVelocity, value); }

        public double ActualTorque { get; private set; }

        private double _setTorque;
        public double SetTorque { get => _setTorque; set => Set(ref _setTorque, value); }

        public short ActualCurrent { get; private set; }
        /// <summary>
        /// Get-only with no initializer and no constructor here, so this and FollowingError stay at
        /// zero for every instance.
        /// </summary>
        public double SecondPosition { get; }
        public double FollowingError { get; }
    }
}
