using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The control values of one axis (Axis.ControlStatus). Axis.UpdateStatus fills the actual
    /// values every status read. The set values follow the Axis rule for cached settings: each field
    /// ending in In holds the last value known to be on the device, a value equal to it only updates
    /// the cache, and any other value is written to the motion layer first.
    /// </summary>
    internal class ControlStatus : IControlStatus
    {
        private readonly Axis _axis;
        private readonly BaseSubsystem _container;
        private double _actualPosition;
        private double _actualVelocity;
        private double _actualTorque;
        private short _actualCurrent;
        private double _secondPosition;
        private double _followingError;
        internal double _setPosition;
        internal double _setPositionIn;
        internal double _setVelocity;
        internal double _setVelocityIn;
        internal double _setTorque;
        internal double _setTorqueIn;

        internal ControlStatus(Axis axis, BaseSubsystem container)
        {
            _axis = axis;
            _container = container;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>The three-way rule of the set values; write is the motion call for the value.</summary>
        private void Set(ref double field, ref double fieldIn, double value, Func<int, double, KsError> write, string name)
        {
            if (value == field)
                return;
            if (value != fieldIn)
            {
                KsError ret = write(_axis.IndexAlias, value);
                if (ret != KsError.errNoError)
                    throw new KsException(name, ret);
                fieldIn = value;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public double ActualPosition { get => _actualPosition; internal set => Set(ref _actualPosition, value, "ActualPosition"); }

        public double ActualVelocity { get => _actualVelocity; internal set => Set(ref _actualVelocity, value, "ActualVelocity"); }

        public double ActualTorque { get => _actualTorque; internal set => Set(ref _actualTorque, value, "ActualTorque"); }

        public short ActualCurrent { get => _actualCurrent; internal set => Set(ref _actualCurrent, value, "ActualCurrent"); }

        public double SecondPosition { get => _secondPosition; internal set => Set(ref _secondPosition, value, "SecondPosition"); }

        public double FollowingError { get => _followingError; internal set => Set(ref _followingError, value, "FollowingError"); }

        public double SetPosition
        {
            get => _setPosition;
            set => Set(ref _setPosition, ref _setPositionIn, value, _container.motion.SetAxisPosition, "SetPosition");
        }

        public double SetVelocity
        {
            get => _setVelocity;
            set => Set(ref _setVelocity, ref _setVelocityIn, value, _container.motion.SetAxisVelocity, "SetVelocity");
        }

        public double SetTorque
        {
            get => _setTorque;
            set => Set(ref _setTorque, ref _setTorqueIn, value, _container.motion.SetAxisTorque, "SetTorque");
        }
    }
}
