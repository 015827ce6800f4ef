/*
 * Holds an absolute move's parameters as properties on top of TestKsCommand: direction, buffer
 * mode, target position, velocity, acceleration, deceleration and jerk. Each setter compares with
 * the stored value and returns if it is equal. Otherwise it stores the value before calling
 * RaisePropertyChanged with the property's name, so listeners hear only of real changes and read
 * the new value.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestMoveAbsoluteCommand : TestKsCommand, IMoveAbsoluteCommand
    {
        /// <summary>
        /// No setter checks ranges, so negative velocities or positions are stored and reported
        /// like any other value.
        /// </summary>
        private McDirection _direction;
        private McBufferMode _bufferMode;
        private double _position;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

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

        public McBufferMode BufferMode
        {
            get => _bufferMode;
            set
            {
                if (_bufferMode == value)
                {
                    return;
                }

                _bufferMode = value;
                RaisePropertyChanged(nameof(BufferMode));
            }
        }

        public double Position
        {
            get => _position;
            set
            {
                // Position is compared with exact ==, so 10.0 followed by 10.0 notifies once. A
                // value that differs only by rounding counts as a change, such as 0.1 + 0.2 set
                // after 0.3.
                if (_position == value)
                {
                    return;
                }

                // Storing first matters: if the order were reversed, a handler reading Position
                // during the notification would get the previous value.
                _position = value;
                RaisePropertyChanged(nameof(Position));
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
