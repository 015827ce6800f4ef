/*
 * Holds a homing command's parameters as properties on top of TestKsCommand: target position,
 * direction, homing mode, velocity, end velocity, acceleration, deceleration and jerk. Every
 * setter follows one pattern: compare with the stored value and return if equal, otherwise store
 * it and call RaisePropertyChanged with the property's name, so only real changes are reported.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestHomeCommand : TestKsCommand, IHomeCommand
    {
        /// <summary>
        /// Fields start at their defaults, 0.0 for the doubles and the zero value of each enum,
        /// until a setter runs. Because the setters skip equal values, assigning 0.0 to a fresh
        /// instance raises no notification.
        /// </summary>
        private double _position;
        private McDirection _direction;
        private McHomingMode _homingMode;
        private double _velocity;
        private double _endVelocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        public double Position
        {
            get => _position;
            set
            {
                // Exact double comparison: setting 1.5 twice notifies once, but NaN never equals
                // itself and notifies on every assignment.
                if (_position == value)
                {
                    return;
                }

                // The field is written before the notification so that a handler reading Position
                // back sees the new value, not the old one.
                _position = value;
                RaisePropertyChanged(nameof(Position));
            }
        }

        public McDirection Direction
        {
            get => _direction;
            set
            {
                if (_direction == value)
                {
                    return;
                }

                _direction = value;
                RaisePropertyChanged(nameof(Direction));
            }
        }

        public McHomingMode HomingMode
        {
            get => _homingMode;
            set
            {
                if (_homingMode == value)
                {
                    return;
                }

                // nameof keeps the reported name in step with the property if the property is
                // renamed.
                _homingMode = value;
                RaisePropertyChanged(nameof(HomingMode));
            }
        }

        public double Velocity
        {
            get => _velocity;
            set
            {
                if (_velocity == value)
                {
                    return;
                }

                _velocity = value;
                RaisePropertyChanged(nameof(Velocity));
            }
        }

        public double EndVelocity
        {
            get => _endVelocity;
            set
            {
                if (_endVelocity == value)
                {
                    return;
                }

                _endVelocity = value;
                RaisePropertyChanged(nameof(EndVelocity));
            }
        }

        public double Acceleration
        {
            get => _acceleration;
            set
            {
                if (_acceleration == value)
                {
                    return;
                }

                _acceleration = value;
                RaisePropertyChanged(nameof(Acceleration));
            }
        }

        public double Deceleration
        {
            get => _deceleration;
            set
            {
                if (_deceleration == value)
                {
                    return;
                }

                _deceleration = value;
                RaisePropertyChanged(nameof(Deceleration));
            }
        }

        public double Jerk
        {
            get => _jerk;
            set
            {
                if (_jerk == value)
                {
                    return;
                }

                _jerk = value;
                RaisePropertyChanged(nameof(Jerk));
            }
        }
    }
}
