/*
 * Holds the gains and limits of one PID loop and reports each change twice. Every setter first
 * passes its name and new value to the internal Sender delegate, then stores the value and raises
 * PropertyChanged. The two factories build default velocity and torque settings through object
 * initializers, which run those setters while Sender is still null, so nothing is forwarded for
 * the defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.Base
{
    public class McPidSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Optional sink that receives the property name and value before each store; when it is
        /// null, changes stay local.
        /// </summary>
        internal SendProperty Sender;

        /// <summary>
        /// KP scales with units per revolution and is capped at 100, and MaximumOutput is 50 times
        /// unitPerRevolution. For example, 10000 gives KP 10 and MaximumOutput 500000, while 200000
        /// caps KP at 100.
        /// </summary>
        public static McPidSettings DefaultVelocityPid(double unitPerRevolution)
        {
            return new McPidSettings
            {
                KP = Math.Min(unitPerRevolution / 1000.0, 100),
                KI = 0,
                KILimitPercent = 50,
                KD = 0,
                KV = 1,
                KAA = 3E-3,
                KAD = 3E-3,
                KJ = 0,
                ReducedGainsDelay = 0.1,
                RgFactor = 1,
                KIStoppedOnly = true,
                KDUseSecondEncoder = false,
                MinimumOutput = 0,
                MaximumOutput = unitPerRevolution * 50
            };
        }

        /// <summary>
        /// These values do not depend on unitPerRevolution: KP 0.01 and MaximumOutput 95 are fixed,
        /// and KV, KAA, KAD and KJ are zero.
        /// </summary>
        public static McPidSettings DefaultTorquePid(double unitPerRevolution)
        {
            return new McPidSettings
            {
                KP = 0.01,
                KI = 0,
                KILimitPercent = 50,
                KD = 0,
                KV = 0,
                KAA = 0,
                KAD = 0,
                KJ = 0,
                ReducedGainsDelay = 0.1,
                RgFactor = 1,
                KIStoppedOnly = true,
                KDUseSecondEncoder = false,
                MinimumOutput = 0,
                MaximumOutput = 95
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private double _kP;

        public double KP
        {
            get { return _kP; }
            // The value is sent before the field changes, so if Sender throws, _kP keeps its old
            // value and no PropertyChanged fires. There is no equality check, so assigning the
            // same value still sends and notifies. Every setter below follows this order.
            set
            {
                SendProperty(value);
                _kP = value;
                OnPropertyChanged();
            }
        }

        private double _kI;

        public double KI
        {
            get { return _kI; }
            set
            {
                SendProperty(value);
                _kI = value;
                OnPropertyChanged();
            }
        }

        private double _kILimitPercent;
        public double KILimitPercent
        {
            get { return _kILimitPercent; }
            set
            {
                SendProperty(value);
                _kILimitPercent = value;
                OnPropertyChanged();
            }
        }

        private double _kD;

        public double KD
        {
            get { return _kD; }
            set
            {
                SendProperty(value);
                _kD = value;
                OnPropertyChanged();
            }
        }

        private double _kV;

        public double KV
        {
            get { return _kV; }
            set
            {
                SendProperty(value);
                _kV = value;
                OnPropertyChanged();
            }
        }

        private double _kAA;

        public double KAA
        {
            get { return _kAA; }
            set
            {
                SendProperty(value);
                _kAA = value;
                OnPropertyChanged();
            }
        }

        private double _kAD;

        public double KAD
        {
            get { return _kAD; }
            set
            {
                SendProperty(value);
                _kAD = value;
                OnPropertyChanged();
            }
        }

        private double _kJ;

        public double KJ
        {
            get { return _kJ; }
            set
            {
                SendProperty(value);
                _kJ = value;
                OnPropertyChanged();
            }
        }

        private double _reducedGainsDelay;

        public double ReducedGainsDelay
        {
            get { return _reducedGainsDelay; }
            set
            {
                SendProperty(value);
                _reducedGainsDelay = value;
                OnPropertyChanged();
            }
        }

        private double _rgFactor;

        public double RgFactor
        {
            get { return _rgFactor; }
            set
            {
                SendProperty(value);
                _rgFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bool settings go through the same object-typed SendProperty, so receivers get a boxed
        /// bool rather than a double.
        /// </summary>
        private bool _kIStoppedOnly;

        public bool KIStoppedOnly
        {
            get { return _kIStoppedOnly; }
            set
            {
                SendProperty(value);
                _kIStoppedOnly = value;
                OnPropertyChanged();
            }
        }

        private bool _kDUseSecondEncoder;

        public bool KDUseSecondEncoder
        {
            get { return _kDUseSecondEncoder; }
            set
            {
                SendProperty(value);
                _kDUseSecondEncoder = value;
                OnPropertyChanged();
            }
        }

        private double _minimumOutput;

        public double MinimumOutput
        {
            get { return _minimumOutput; }
            set
            {
                SendProperty(value);
                _minimumOutput = value;
                OnPropertyChanged();
            }
        }

        private double _maximumOutput;

        public double MaximumOutput
        {
            get { return _maximumOutput; }
            set
            {
                SendProperty(value);
                _maximumOutput = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation. CallerMemberName
        /// supplies the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses the same local-copy pattern for Sender. Through CallerMemberName, KP's setter sends
        /// the name "KP", and the value arrives boxed as object.
        /// </summary>
        private void SendProperty(object value, [CallerMemberName] string propertyName = null)
        {
            SendProperty sender = Sender;
            sender?.Invoke(propertyName, value);
        }
    }
}
