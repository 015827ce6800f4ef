/*
 * Holds eight profile values, namely profile type, a following-error range, maximum velocity,
 * acceleration, deceleration, jerk and jolt, and reports each change. Every setter first hands the
 * new value and its property name to the optional Sender delegate, then stores it, then raises
 * PropertyChanged. Default builds a full set scaled from a units-per-revolution figure. It works
 * the same way as McPidSettings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.Base
{
    public class McProfileSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// With unitPerRevolution 1000: following error runs from 10 to 1000, velocity is 50000,
        /// acceleration and deceleration are 500000, jerk is 50000000, and jolt is 0.
        /// </summary>
        public static McProfileSettings Default(double unitPerRevolution)
        {
            McProfileSettings settings = new McProfileSettings();

            // The profile type is fixed, whatever unitPerRevolution is.
            settings.ProfileType = McProfileType.profileUnitPerSecond;
            // One hundredth of a revolution, so unitPerRevolution 2000 gives 20. There is no range
            // check, so 0 makes every derived value 0, and a negative input gives negative limits.
            settings.MinimumFollowingError = unitPerRevolution / 100.0;
            settings.MaximumFollowingError = unitPerRevolution;
            // Fifty revolutions' worth, the same scale McPidSettings.DefaultVelocityPid uses for
            // MaximumOutput. With 2000, this gives 100000, so acceleration becomes 1000000 and
            // jerk 100000000.
            settings.MaximumVelocity = unitPerRevolution * 50;
            // Acceleration, deceleration and jerk read MaximumVelocity back, so MaximumVelocity
            // must be assigned first.
            settings.Acceleration = 10 * settings.MaximumVelocity;
            settings.Deceleration = 10 * settings.MaximumVelocity;
            settings.Jerk = 1000 * settings.MaximumVelocity;
            // Jolt stays zero, independent of the scale.
            settings.Jolt = 0;
            return settings;
        }

        /// <summary>
        /// Optional. Default() assigns every property while this is still null, so its values are
        /// never forwarded.
        /// </summary>
        internal SendProperty Sender;

        /// <summary>
        /// Raised only after the new field value is stored, so handlers read the updated value
        /// through the getter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private McProfileType _profileType;

        public McProfileType ProfileType
        {
            get { return _profileType; }
            set
            {
                // The value is forwarded before it is stored, and every setter follows this order.
                // If Sender throws, the old value stays and no event is raised.
                SendProperty(value);
                _profileType = value;
                OnPropertyChanged();
            }
        }

        private double _minimumFollowingError;

        /// <summary>
        /// The setter accepts any double, and nothing here compares it with MaximumFollowingError,
        /// so a minimum above the maximum is stored as given.
        /// </summary>
        public double MinimumFollowingError
        {
            get { return _minimumFollowingError; }
            set
            {
                SendProperty(value);
                _minimumFollowingError = value;
                OnPropertyChanged();
            }
        }

        private double _maximumFollowingError;

        public double MaximumFollowingError
        {
            get { return _maximumFollowingError; }
            set
            {
                SendProperty(value);
                _maximumFollowingError = value;
                OnPropertyChanged();
            }
        }

        private double _maximumVelocity;

        public double MaximumVelocity
        {
            get { return _maximumVelocity; }
            set
            {
                SendProperty(value);
                _maximumVelocity = value;
                OnPropertyChanged();
            }
        }

        private double _acceleration;

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                SendProperty(value);
                _acceleration = value;
                OnPropertyChanged();
            }
        }

        private double _deceleration;

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                SendProperty(value);
                _deceleration = value;
                OnPropertyChanged();
            }
        }

        private double _jerk;

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                SendProperty(value);
                _jerk = value;
                OnPropertyChanged();
            }
        }

        private double _jolt;

        public double Jolt
        {
            get { return _jolt; }
            set
            {
                SendProperty(value);
                _jolt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The method is virtual, so a subclass can add work to every change notification. The name
        /// comes from the calling setter through CallerMemberName.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The method reads Sender once into a local and calls it with the setter's name, such as
        /// "Jerk", and the value boxed as object. The enum ProfileType arrives boxed as
        /// McProfileType, not as a number.
        /// </summary>
        private void SendProperty(object value, [CallerMemberName] string propertyName = null)
        {
            SendProperty sender = Sender;
            sender?.Invoke(propertyName, value);
        }
    }
}
