/*
 * Holds a relative move's buffer mode, distance, velocity, acceleration, deceleration and jerk as
 * properties on top of TestKsCommand. Each setter stores a changed value and then calls
 * RaisePropertyChanged with the property's name, and an equal value returns with no notification.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestMoveRelativeCommand : TestKsCommand, IMoveRelativeCommand
    {
        /// <summary>
        /// Distance takes the place of the absolute move's Position. No setter here checks sign or
        /// range, so a negative distance is stored as given.
        /// </summary>
        private McBufferMode _bufferMode;
        private double _distance;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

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

        public double Distance
        {
            get => _distance;
            set
            {
                // Exact double comparison: 5.0 then 5.0 notifies once, while NaN notifies each
                // time because NaN never equals itself.
                if (_distance == value)
                {
                    return;
                }

                _distance = value;
                RaisePropertyChanged(nameof(Distance));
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

                // The value is stored before RaisePropertyChanged so that listeners reading
                // Deceleration during the notification get the new value.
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
