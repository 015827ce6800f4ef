/*
 * Keeps the settings of an IAxisFull axis purely in fields and reports changes through change
 * notifications; no member moves anything or reads any I/O. The constructor seeds defaults through
 * the property setters. Each settable property stores a new value only when it differs from the
 * current one, and then calls RaisePropertyChanged with the property's name. Read-only status
 * members keep their type defaults, and every asynchronous command throws NotSupportedException.
 * Identity data such as Name, VendorId and Index lives in the OfflineModule base.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// Sealed, so no subclass can change how the setters check and notify; RaisePropertyChanged and
    /// the identity properties are inherited through OfflineModule.
    /// </summary>
    public sealed class OfflineAxis : OfflineModule, IAxisFull
    {
        #region private member
        private ControlMode _controlMode;
        private bool _enableNegativeSoftLimit;
        private bool _enablePositiveSoftLimit;
        private MC_Direction _homingDirection;
        private HomingMode _homingMode;
        private UnitConversion _internalUnit;
        private int _interpolation;
        private MotionProfile _motionProfile;
        private double _negativeSoftLimit;
        private Override _override;
        private double _positiveSoftLimit;
        private double _posToVelRatio;
        private bool _powerOn;
        private bool _slaveControlLimit;
        private double _slaveHomeOffset;
        private int _slaveHomingMode;
        private double _targetPosition;
        private double _targetTorque;
        private double _targetVelocity;
        private double _torqueOffset;
        private Pid _torquePid;
        private bool _torqueReverse;
        private UnitConversion _unit;
        private Pid _velocityPid;
        private ISensor _HomingSwitch;
        private ISensor _NegativeLimit;
        private ISensor _PositiveLimit;
        /// <summary>
        /// Starts empty and nothing in this class adds to it, so AvailableControlModes always
        /// reports zero modes.
        /// </summary>
        private List<ControlMode> _availableControlModeList = new List<ControlMode>();

        #endregion private member

        #region public member

        /// <summary>
        /// Initialized to Ready and has no setter, so it reads Ready for the object's whole
        /// lifetime, whatever PowerOn or any other setting holds.
        /// </summary>
        public MC_AxisStatus State { get; } = MC_AxisStatus.Ready;
        
        #endregion public member

        #region Interface methord

        /// <summary>
        /// Assigns through the setters rather than the fields, so each value that differs from its
        /// field default also goes through RaisePropertyChanged; etherCatIndex becomes the
        /// inherited Index.
        /// </summary>
        public OfflineAxis (uint vendorId, uint productCode, uint revision, uint serialNumber, int etherCatIndex, string name)
        {
            Name = name;
            Index = etherCatIndex;
            VendorId = vendorId;
            ProductCode = productCode;
            RevisionNumber = revision;
            SerialNumber = serialNumber;
            // Resolution and Direction are get-only, so this constructor is the only place they
            // can be given values: from here on they stay 1 and Positive.
            Resolution = 1;
            PosToVelRatio = 1;
            // Unit and InternalUnit receive two separate UnitConversion instances rather than one
            // shared object.
            Unit = new UnitConversion();

            ControlMode = ControlMode.Cyclic;
            Direction = MC_Direction.Positive;
            HomingDirection = MC_Direction.Positive;
            HomingMode = HomingMode.CurrentPosition;
            InternalUnit = new UnitConversion();
            MotionProfile = new MotionProfile(MotionProfileType.Trapezoidal, 360 * 10);
            Override = new Override();
            TorquePid = new Pid(null, false);
            VelocityPid = new Pid(null, false);
            // Each sensor slot gets its own SensorImpl, so configuring one leaves the other two
            // untouched; all three start with Enable and Invert false, BitOffset 0 and Module
            // null.
            NegativeLimit = new SensorImpl();
            PositiveLimit = new SensorImpl();
            HomingSwitch = new SensorImpl();
        }

        /// <summary>
        /// These get-only status values are never assigned, so they always read false or 0.0.
        /// </summary>
        public bool PowerOnPositive { get; }
        public bool PowerOnNegative { get; }
        public double ActualPosition { get; }
        public double ActualTorque { get; }
        public double ActualVelocity { get; }
        public double PositionLag { get; }

        /// <summary>
        /// Each read wraps the private list in a new read-only view; callers cannot add modes
        /// through it, and the view has Count 0 because the list is empty.
        /// </summary>
        public ReadOnlyCollection<ControlMode> AvailableControlModes
        {
            get { return _availableControlModeList.AsReadOnly(); }
        }

        public bool CommunicationReady { get; }

        /// <summary>
        /// Every settable property follows this pattern: an equal incoming value returns with no
        /// notification, otherwise the field is stored before RaisePropertyChanged runs, so
        /// anything that reads the property during that call sees the new value. Setting
        /// ControlMode to Cyclic twice notifies at most once.
        /// </summary>
        public ControlMode ControlMode
        {
            get { return _controlMode; }
            set
            {
                if (_controlMode == value) return;
                _controlMode = value;
                RaisePropertyChanged(nameof(ControlMode));
            }
        }

        public MC_Direction Direction { get; }

        public bool EnableNegativeSoftLimit
        {
            get { return _enableNegativeSoftLimit; }
            set
            {
                if (_enableNegativeSoftLimit == value) return;
                _enableNegativeSoftLimit = value;
                RaisePropertyChanged(nameof(EnableNegativeSoftLimit));
            }
        }

        public bool EnablePositiveSoftLimit
        {
            get { return _enablePositiveSoftLimit; }
            set
            {
                if (_enablePositiveSoftLimit == value) return;
                _enablePositiveSoftLimit = value;
                RaisePropertyChanged(nameof(EnablePositiveSoftLimit));
            }
        }

        /// <summary>
        /// Error reads 0 and HomeAbsSwitch false permanently; the same holds for
        /// CommunicationReady, IsHomed, ReadyForPowerOn, Simulation and Warning, none of which is
        /// assigned in this class.
        /// </summary>
        public ushort Error { get; }
        public bool HomeAbsSwitch { get; }

        public MC_Direction HomingDirection
        {
            get { return _homingDirection; }
            set
            {
                if (_homingDirection == value) return;
                _homingDirection = value;
                RaisePropertyChanged(nameof(HomingDirection));
            }
        }

        public HomingMode HomingMode
        {
            get { return _homingMode; }
            set
            {
                if (_homingMode == value) return;
                _homingMode = value;
                RaisePropertyChanged(nameof(HomingMode));
            }
        }

        /// <summary>
        /// Reference-typed settings compare with object.Equals, which is true for two nulls or for
        /// the same instance and otherwise uses the type's own Equals. Mutating the held instance
        /// in place therefore raises nothing.
        /// </summary>
        public UnitConversion InternalUnit
        {
            get { return _internalUnit; }
            set
            {
                if (Equals(_internalUnit, value)) return;
                _internalUnit = value;
                RaisePropertyChanged(nameof(InternalUnit));
            }
        }

        public int Interpolation
        {
            get { return _interpolation; }
            set
            {
                if (_interpolation == value) return;
                _interpolation = value;
                RaisePropertyChanged(nameof(Interpolation));
            }
        }

        public bool IsHomed { get; }
        /// <summary>
        /// These flags are not derived from the NegativeLimit and PositiveLimit sensors; changing a
        /// sensor's Enable or Invert leaves them false.
        /// </summary>
        public bool LimitSwitchNegative { get; }
        public bool LimitSwitchPositive { get; }

        public MotionProfile MotionProfile
        {
            get { return _motionProfile; }
            set
            {
                if (Equals(_motionProfile, value)) return;
                _motionProfile = value;
                RaisePropertyChanged(nameof(MotionProfile));
            }
        }

        /// <summary>
        /// Never assigned, so it holds the MC_MotionState value numerically equal to 0.
        /// </summary>
        public MC_MotionState MotionState { get; }

        /// <summary>
        /// The double comparison with == means NaN never equals itself: assigning double.NaN when
        /// NaN is already stored notifies again. 0.0 and -0.0 compare equal, so switching between
        /// them is ignored and the old sign is kept.
        /// </summary>
        public double NegativeSoftLimit
        {
            get { return _negativeSoftLimit; }
            set
            {
                if (_negativeSoftLimit == value) return;
                _negativeSoftLimit = value;
                RaisePropertyChanged(nameof(NegativeSoftLimit));
            }
        }

        public Override Override
        {
            get { return _override; }
            set
            {
                if (Equals(_override, value)) return;
                _override = value;
                RaisePropertyChanged(nameof(Override));
            }
        }

        public double PositiveSoftLimit
        {
            get { return _positiveSoftLimit; }
            set
            {
                if (_positiveSoftLimit == value) return;
                _positiveSoftLimit = value;
                RaisePropertyChanged(nameof(PositiveSoftLimit));
            }
        }

        /// <summary>
        /// The constructor sets this to 1; nothing in this class uses it in a calculation, it is
        /// only stored and reported.
        /// </summary>
        public double PosToVelRatio
        {
            get { return _posToVelRatio; }
            set
            {
                if (_posToVelRatio == value) return;
                _posToVelRatio = value;
                RaisePropertyChanged(nameof(PosToVelRatio));
            }
        }

        /// <summary>
        /// Setting PowerOn only changes the stored flag and notifies; PowerAsync throws, and State
        /// stays Ready.
        /// </summary>
        public bool PowerOn
        {
            get { return _powerOn; }
            set
            {
                if (_powerOn == value) return;
                _powerOn = value;
                RaisePropertyChanged(nameof(PowerOn));
            }
        }

        public bool ReadyForPowerOn { get; }
        public uint Resolution { get; }
        public bool Simulation { get; }

        public bool SlaveControlLimit
        {
            get { return _slaveControlLimit; }
            set
            {
                if (_slaveControlLimit == value) return;
                _slaveControlLimit = value;
                RaisePropertyChanged(nameof(SlaveControlLimit));
            }
        }

        public double SlaveHomeOffset
        {
            get { return _slaveHomeOffset; }
            set
            {
                if (_slaveHomeOffset == value) return;
                _slaveHomeOffset = value;
                RaisePropertyChanged(nameof(SlaveHomeOffset));
            }
        }

        /// <summary>
        /// Stored independently of HomingMode; changing one does not update the other.
        /// </summary>
        public int SlaveHomingMode
        {
            get { return _slaveHomingMode; }
            set
            {
                if (_slaveHomingMode == value) return;
                _slaveHomingMode = value;
                RaisePropertyChanged(nameof(SlaveHomingMode));
            }
        }

        public double TargetPosition
        {
            get { return _targetPosition; }
            set
            {
                if (_targetPosition == value) return;
                _targetPosition = value;
                RaisePropertyChanged(nameof(TargetPosition));
            }
        }

        public double TargetTorque
        {
            get { return _targetTorque; }
            set
            {
                if (_targetTorque == value) return;
                _targetTorque = value;
                RaisePropertyChanged(nameof(TargetTorque));
            }
        }

        public double TargetVelocity
        {
            get { return _targetVelocity; }
            set
            {
                if (_targetVelocity == value) return;
                _targetVelocity = value;
                RaisePropertyChanged(nameof(TargetVelocity));
            }
        }

        public double TorqueOffset
        {
            get { return _torqueOffset; }
            set
            {
                if (_torqueOffset == value) return;
                _torqueOffset = value;
                RaisePropertyChanged(nameof(TorqueOffset));
            }
        }

        /// <summary>
        /// Both PID slots start as separate Pid objects built from the same arguments; assigning a
        /// different instance notifies unless object.Equals reports the two as equal.
        /// </summary>
        public Pid TorquePid
        {
            get { return _torquePid; }
            set
            {
                if (Equals(_torquePid, value)) return;
                _torquePid = value;
                RaisePropertyChanged(nameof(TorquePid));
            }
        }

        public bool TorqueReverse
        {
            get { return _torqueReverse; }
            set
            {
                if (_torqueReverse == value) return;
                _torqueReverse = value;
                RaisePropertyChanged(nameof(TorqueReverse));
            }
        }

        public UnitConversion Unit
        {
            get { return _unit; }
            set
            {
                if (Equals(_unit, value)) return;
                _unit = value;
                RaisePropertyChanged(nameof(Unit));
            }
        }

        public Pid VelocityPid
        {
            get { return _velocityPid; }
            set
            {
                if (Equals(_velocityPid, value)) return;
                _velocityPid = value;
                RaisePropertyChanged(nameof(VelocityPid));
            }
        }

        public bool Warning { get; }

        /// <summary>
        /// The setter accepts null, so after HomingSwitch = null readers get null instead of the
        /// SensorImpl made in the constructor.
        /// </summary>
        public ISensor HomingSwitch
        {
            get { return _HomingSwitch; }
            set
            {
                if (Equals(_HomingSwitch, value)) return;
                _HomingSwitch = value;
                RaisePropertyChanged(nameof(HomingSwitch));
            }
        }

        public ISensor NegativeLimit
        {
            get { return _NegativeLimit; }
            set
            {
                if (Equals(_NegativeLimit, value)) return;
                _NegativeLimit = value;
                RaisePropertyChanged(nameof(NegativeLimit));
            }
        }

        public ISensor PositiveLimit
        {
            get { return _PositiveLimit; }
            set
            {
                if (Equals(_PositiveLimit, value)) return;
                _PositiveLimit = value;
                RaisePropertyChanged(nameof(PositiveLimit));
            }
        }

        /// <summary>
        /// Each command here throws NotSupportedException directly rather than returning a faulted
        /// Task, so the exception surfaces at the call itself, even for a caller that only stores
        /// the Task without awaiting it.
        /// </summary>
        public Task CancelHomeAsync()
        {
            throw new NotSupportedException();
        }

        public Task DigitalCamSwitchAsync(bool enable, IList<IDigitalCamTrack> tracks, MC_Source valueSource)
        {
            throw new NotSupportedException();
        }

        public Task PowerAsync(bool enable, bool enablePositive, bool enableNegative)
        {
            throw new NotSupportedException();
        }

        public Task<int> ReadCustomInput1Async()
        {
            throw new NotSupportedException();
        }

        public Task<int> ReadCustomInput2Async()
        {
            throw new NotSupportedException();
        }

        public Task<bool> ReadDigitalInputAsync(int inputNumber)
        {
            throw new NotSupportedException();
        }

        public Task<bool> ReadDigitalOutputAsync(int outputNumber)
        {
            throw new NotSupportedException();
        }

        public Task ResetAsync()
        {
            throw new NotSupportedException();
        }

        public Task SetPositionAsync(double position, bool relative)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The only interface method that completes normally: its body is empty, so it returns at
        /// once and changes no state.
        /// </summary>
        public void UpdateConfiguration()
        {
        }
        public Task WriteCustomOutput1Async(int Value)
        {
            throw new NotSupportedException();
        }

        public Task WriteCustomOutput2Async(int Value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws before doing anything else, so outputNumber and value are neither checked nor
        /// stored.
        /// </summary>
        public Task WriteDigitalOutputAsync(int outputNumber, bool value)
        {
            throw new NotSupportedException();
        }

        #endregion Interface methord
    }
}
