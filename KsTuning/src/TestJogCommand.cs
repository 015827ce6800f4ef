/*
 * Holds a jog command's direction, velocity, acceleration, deceleration and jerk as properties on
 * top of TestKsCommand. Each setter stores a changed value and then calls RaisePropertyChanged
 * with the property's name.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestJogCommand : TestKsCommand, IJogCommand
    {
        /// <summary>
        /// All fields begin at their default values, and the setters return early on an equal
        /// value, so setting a default on a new instance stays silent.
        /// </summary>
        private McDirection _direction;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        public McDirection Direction
        {
            get => _direction;
            set
            {
                // Enum values compare by their underlying number, so a value with the same number
                // as the stored one counts as unchanged, even if it was produced by a cast.
                if (_direction == value)
                {
                    return;
                }

                _direction = value;
                RaisePropertyChanged(nameof(Direction));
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
