/*
 * Wraps a single axis object behind a notifying model, so bound views see one set of properties
 * that read and write straight through to the axis. Inject attaches the axis, hands it to an
 * AxisLiveModel for the fast-changing position, velocity and torque values, and subscribes to the
 * axis's change events. The handler forwards most property names unchanged, drops the live ones,
 * and refreshes IsAlarming and the derived IsRunning flag. Each settable property writes to the
 * axis only when the value differs and then raises its own notification, while commands hand back
 * the axis's own tasks.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning {
    /// <summary>
    /// Holds no copy of the axis settings: every getter reads the injected axis at call time, so
    /// values reflect whichever axis the last Inject attached.
    /// </summary>
    public class AxisModel : ModuleModel, IAxisModel {
        IAxisFull _axis;
        /// <summary>
        /// Created with the model and only re-pointed by Inject, so anything bound to Live keeps
        /// the same object when the axis is swapped.
        /// </summary>
        AxisLiveModel _live = new AxisLiveModel();
        /// <summary>
        /// Runs the same Inject path used for later swaps, so the axis must be non-null and must
        /// implement INotifyPropertyChanged, or the cast in Inject throws.
        /// </summary>
        public AxisModel(IAxisFull axis) {
            Inject(axis);
        }

        /// <summary>
        /// Translates axis notifications into this model's notifications. Any name not listed falls
        /// through to default and is re-raised unchanged, so settings changed on the axis side
        /// still reach bindings on this model.
        /// </summary>
        void _axis_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                // A state change can flip IsAlarming, which is computed from State, and can start
                // or end motion in the position-type modes, so all three are refreshed together.
                case nameof(IAxis.State):
                    RaisePropertyChanged(nameof(IsAlarming));
                    RaisePropertyChanged(e.PropertyName);
                    IsRunning = GetIsRunning();
                    break;
                // These values are raised by the AxisLiveModel behind Live, which subscribes to
                // the same axis. They are dropped here and never reach this model's listeners.
                case nameof(Axis.ActualVelocity):
                case nameof(Axis.ActualPosition):
                case nameof(Axis.ActualTorque):
                case nameof(Axis.TargetPosition):
                    break;
                // These inputs feed GetIsRunning. Only a change in the computed result raises
                // IsRunning, and the names themselves are not re-raised by this handler.
                case nameof(Axis.TargetVelocity):
                case nameof(Axis.TargetTorque):
                case nameof(Axis.ControlMode):
                    IsRunning = GetIsRunning();
                    break;
                default:
                    RaisePropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Order matters here. The base module receives the axis first, and the handler is then
        /// removed from the previous axis so that axis stops driving this model. The live model is
        /// re-pointed before the new subscription is added. Calling Inject again with the same axis
        /// unsubscribes and resubscribes, which leaves exactly one handler attached.
        /// </summary>
        public void Inject(IAxisFull axis) {
            base.Inject(axis);
            if(_axis != null) {
                ((INotifyPropertyChanged)_axis).PropertyChanged -= _axis_PropertyChanged;
            }
            _axis = axis;
            _live.Inject(axis);
            ((INotifyPropertyChanged)_axis).PropertyChanged += _axis_PropertyChanged;
        }

        /// <summary>
        /// Null when the injected axis is not the concrete Axis type, because as returns null
        /// instead of throwing.
        /// </summary>
        public Axis InternalOnlineAxis => _axis as Axis;

        /// <summary>
        /// True only in Errorstop; every other state reads false.
        /// </summary>
        public bool IsAlarming => State == MC_AxisStatus.Errorstop;

        public MC_AxisStatus State => _axis.State;

        public bool Warning => _axis.Warning;

        /// <summary>
        /// Cached result of GetIsRunning, null until the first read or the first handler update.
        /// </summary>
        bool? _isRunning = null;
        public bool IsRunning {
            // The first read computes and stores the value without raising a notification. After
            // that, the handler keeps it current.
            get => _isRunning?? (_isRunning = GetIsRunning()).Value;
            private set {
                // A stored null never equals a bool, so the first update from the handler always
                // stores and raises; for example, going from null to false raises once. Later
                // equal values return early.
                if(_isRunning == value)
                    return;
                _isRunning = value; 
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        /// <summary>
        /// Picks the motion test by control mode. In Torque mode the axis counts as running when
        /// TargetTorque &gt; 0, and Position, Scurve and Interpolation ask State.IsMoving(). Every
        /// other mode uses TargetVelocity &gt; 0. The comparisons are strict, so a target of 0 or a
        /// negative target such as -5.0 reads as not running.
        /// </summary>
        bool GetIsRunning() {
            if(ControlMode == ControlMode.Torque)
                return Live.TargetTorque > 0;
            else if(ControlMode == ControlMode.Position ||
                ControlMode == ControlMode.Scurve ||
                ControlMode == ControlMode.Interpolation)
                return State.IsMoving();
            return Live.TargetVelocity > 0;
        }

        /// <summary>
        /// Exposed as the interface, so callers get the forwarding live model rather than the axis
        /// itself.
        /// </summary>
        public IAxisLive Live => _live;

        public bool PowerOnPositive => _axis.PowerOnPositive;
        public bool PowerOnNegative => _axis.PowerOnNegative;
        public double PositionLag => _axis.PositionLag;
        public ReadOnlyCollection<ControlMode> AvailableControlModes => _axis.AvailableControlModes;
        public bool CommunicationReady => _axis.CommunicationReady;
        /// <summary>
        /// Each settable property from here on follows one pattern: compare with the axis's current
        /// value, return if equal, otherwise write to the axis and raise this model's notification
        /// for that name. Value types use ==, while reference-typed settings use static Equals,
        /// which tolerates null on either side and defers to the type's own Equals. Changing
        /// ControlMode also changes which test GetIsRunning applies.
        /// </summary>
        public ControlMode ControlMode {
            get { return _axis.ControlMode; }
            set {
                if(ControlMode == value)
                    return;
                _axis.ControlMode = value;
                RaisePropertyChanged(nameof(ControlMode));
            }
        }
        public MC_Direction Direction => _axis.Direction;
        public bool EnableNegativeSoftLimit {
            get { return _axis.EnableNegativeSoftLimit; }
            set {
                if(EnableNegativeSoftLimit == value)
                    return;
                _axis.EnableNegativeSoftLimit = value;
                RaisePropertyChanged(nameof(EnableNegativeSoftLimit));
            }
        }
        public bool EnablePositiveSoftLimit {
            get { return _axis.EnablePositiveSoftLimit; }
            set {
                if(EnablePositiveSoftLimit == value)
                    return;
                _axis.EnablePositiveSoftLimit = value;
                RaisePropertyChanged(nameof(EnablePositiveSoftLimit));
            }
        }
        public ushort Error => _axis.Error;
        public bool HomeAbsSwitch => _axis.HomeAbsSwitch;
        public MC_Direction HomingDirection {
            get { return _axis.HomingDirection; }
            set {
                if(HomingDirection == value)
                    return;
                _axis.HomingDirection = value;
                RaisePropertyChanged(nameof(HomingDirection));
            }
        }
        public HomingMode HomingMode {
            get { return _axis.HomingMode; }
            set {
                if(HomingMode == value)
                    return;
                _axis.HomingMode = value;
                RaisePropertyChanged(nameof(HomingMode));
            }
        }
        public ISensor HomingSwitch {
            get { return _axis.HomingSwitch; }
            set {
                if(Equals(HomingSwitch, value))
                    return;
                _axis.HomingSwitch = value;
                RaisePropertyChanged(nameof(HomingSwitch));
            }
        }
        public UnitConversion InternalUnit {
            get { return _axis.InternalUnit; }
            set {
                if(Equals(InternalUnit, value))
                    return;
                _axis.InternalUnit = value;
                RaisePropertyChanged(nameof(InternalUnit));
            }
        }
        public int Interpolation {
            get { return _axis.Interpolation; }
            set {
                if(Interpolation == value)
                    return;
                _axis.Interpolation = value;
                RaisePropertyChanged(nameof(Interpolation));
            }
        }
        public bool IsHomed => _axis.IsHomed;
        public bool LimitSwitchNegative => _axis.LimitSwitchNegative;
        public bool LimitSwitchPositive => _axis.LimitSwitchPositive;
        public MotionProfile MotionProfile {
            get { return _axis.MotionProfile; }
            set {
                if(Equals(MotionProfile, value))
                    return;
                _axis.MotionProfile = value;
                RaisePropertyChanged(nameof(MotionProfile));
            }
        }
        public MC_MotionState MotionState => _axis.MotionState;
        public ISensor NegativeLimit {
            get { return _axis.NegativeLimit; }
            set {
                if(Equals(NegativeLimit, value))
                    return;
                _axis.NegativeLimit = value;
                RaisePropertyChanged(nameof(NegativeLimit));
            }
        }
        public double NegativeSoftLimit {
            get { return _axis.NegativeSoftLimit; }
            set {
                // Doubles compare exactly, so 10.0 and 10.000000001 count as different and the
                // write and notification go through.
                if(NegativeSoftLimit == value)
                    return;
                _axis.NegativeSoftLimit = value;
                RaisePropertyChanged(nameof(NegativeSoftLimit));
            }
        }
        public Override Override {
            get { return _axis.Override; }
            set {
                if(Equals(Override, value))
                    return;
                _axis.Override = value;
                RaisePropertyChanged(nameof(Override));
            }
        }
        public ISensor PositiveLimit {
            get { return _axis.PositiveLimit; }
            set {
                if(Equals(PositiveLimit, value))
                    return;
                _axis.PositiveLimit = value;
                RaisePropertyChanged(nameof(PositiveLimit));
            }
        }
        public double PositiveSoftLimit {
            get { return _axis.PositiveSoftLimit; }
            set {
                if(PositiveSoftLimit == value)
                    return;
                _axis.PositiveSoftLimit = value;
                RaisePropertyChanged(nameof(PositiveSoftLimit));
            }
        }
        public double PosToVelRatio {
            get { return _axis.PosToVelRatio; }
            set {
                if(PosToVelRatio == value)
                    return;
                _axis.PosToVelRatio = value;
                RaisePropertyChanged(nameof(PosToVelRatio));
            }
        }
        public bool PowerOn => _axis.PowerOn;
        public bool ReadyForPowerOn => _axis.ReadyForPowerOn;
        public uint Resolution => _axis.Resolution;
        public bool Simulation => _axis.Simulation;
        public bool SlaveControlLimit {
            get { return _axis.SlaveControlLimit; }
            set {
                if(SlaveControlLimit == value)
                    return;
                _axis.SlaveControlLimit = value;
                RaisePropertyChanged(nameof(SlaveControlLimit));
            }
        }
        public double SlaveHomeOffset {
            get { return _axis.SlaveHomeOffset; }
            set {
                if(SlaveHomeOffset == value)
                    return;
                _axis.SlaveHomeOffset = value;
                RaisePropertyChanged(nameof(SlaveHomeOffset));
            }
        }
        public int SlaveHomingMode {
            get { return _axis.SlaveHomingMode; }
            set {
                if(SlaveHomingMode == value)
                    return;
                _axis.SlaveHomingMode = value;
                RaisePropertyChanged(nameof(SlaveHomingMode));
            }
        }
        public double TorqueOffset {
            get { return _axis.TorqueOffset; }
            set {
                if(TorqueOffset == value)
                    return;
                _axis.TorqueOffset = value;
                RaisePropertyChanged(nameof(TorqueOffset));
            }
        }
        public Pid TorquePid {
            get { return _axis.TorquePid; }
            set {
                if(Equals(TorquePid, value))
                    return;
                _axis.TorquePid = value;
                RaisePropertyChanged(nameof(TorquePid));
            }
        }
        public bool TorqueReverse {
            get { return _axis.TorqueReverse; }
            set {
                if(TorqueReverse == value)
                    return;
                _axis.TorqueReverse = value;
                RaisePropertyChanged(nameof(TorqueReverse));
            }
        }
        public UnitConversion Unit {
            get { return _axis.Unit; }
            set {
                if(Equals(Unit, value))
                    return;
                _axis.Unit = value;
                RaisePropertyChanged(nameof(Unit));
            }
        }
        public Pid VelocityPid {
            get { return _axis.VelocityPid; }
            set {
                if(Equals(VelocityPid, value))
                    return;
                _axis.VelocityPid = value;
                RaisePropertyChanged(nameof(VelocityPid));
            }
        }
        /// <summary>
        /// Command methods return the axis's task without awaiting it, so completion and any
        /// exception are observed by the caller's await.
        /// </summary>
        public Task CancelHomeAsync() {
            return _axis.CancelHomeAsync();
        }
        public Task DigitalCamSwitchAsync(bool enable, System.Collections.Generic.IList<IDigitalCamTrack> tracks, MC_Source valueSource) {
            return _axis.DigitalCamSwitchAsync(enable, tracks, valueSource);
        }
        public Task PowerAsync(bool enable, bool enablePositive, bool enableNegative) {
            return _axis.PowerAsync(enable, enablePositive, enableNegative);
        }
        public Task<int> ReadCustomInput1Async() {
            return _axis.ReadCustomInput1Async();
        }
        public Task<int> ReadCustomInput2Async() {
            return _axis.ReadCustomInput2Async();
        }
        public Task<bool> ReadDigitalInputAsync(int inputNumber) {
            return _axis.ReadDigitalInputAsync(inputNumber);
        }
        public Task<bool> ReadDigitalOutputAsync(int outputNumber) {
            return _axis.ReadDigitalOutputAsync(outputNumber);
        }
        public Task ResetAsync() {
            return _axis.ResetAsync();
        }
        public Task SetPositionAsync(double position, bool relative) {
            return _axis.SetPositionAsync(position, relative);
        }
        /// <summary>
        /// Synchronous, unlike the command methods, so it runs on the caller's thread.
        /// </summary>
        public void UpdateConfiguration() {
            _axis.UpdateConfiguration();
        }
        public Task WriteCustomOutput1Async(int Value) {
            return _axis.WriteCustomOutput1Async(Value);
        }
        public Task WriteCustomOutput2Async(int Value) {
            return _axis.WriteCustomOutput2Async(Value);
        }
        public Task WriteDigitalOutputAsync(int outputNumber, bool value) {
            return _axis.WriteDigitalOutputAsync(outputNumber, value);
        }
    }

    /// <summary>
    /// Wraps the six fast-changing live values of an axis. Listeners bound here receive those
    /// updates, which AxisModel's own handler drops.
    /// </summary>
    public class AxisLiveModel : PropertyChangedBase, IAxisLive {
        IAxisLive _axis;
        /// <summary>
        /// Follows the same swap order as AxisModel.Inject but has no base call. A null axis throws
        /// at the cast.
        /// </summary>
        public void Inject(IAxisLive axis) {
            if(_axis != null) {
                ((INotifyPropertyChanged)_axis).PropertyChanged -= _axis_PropertyChanged;
            }
            _axis = axis;
            ((INotifyPropertyChanged)_axis).PropertyChanged += _axis_PropertyChanged;
        }

        /// <summary>
        /// Only the six live names are forwarded; any other name from the axis is ignored here.
        /// </summary>
        void _axis_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(e.PropertyName) {
                case nameof(IAxisLive.ActualPosition):
                case nameof(IAxisLive.ActualVelocity):
                case nameof(IAxisLive.ActualTorque):
                case nameof(IAxisLive.TargetPosition):
                case nameof(IAxisLive.TargetVelocity):
                case nameof(IAxisLive.TargetTorque):
                    RaisePropertyChanged(e.PropertyName);
                    break;
            }
        }
        public double ActualPosition => _axis.ActualPosition;
        public double ActualTorque => _axis.ActualTorque;
        public double ActualVelocity => _axis.ActualVelocity;
        public double TargetPosition {
            get { return _axis.TargetPosition; }
            set {
                if(TargetPosition == value)
                    return;
                _axis.TargetPosition = value;
                RaisePropertyChanged(nameof(TargetPosition));
            }
        }
        public double TargetTorque {
            get { return _axis.TargetTorque; }
            set {
                if(TargetTorque == value)
                    return;
                _axis.TargetTorque = value;
                RaisePropertyChanged(nameof(TargetTorque));
            }
        }
        /// <summary>
        /// AxisModel recomputes IsRunning only when the axis itself reports TargetVelocity or
        /// TargetTorque. The notification raised by this setter does not reach that handler.
        /// </summary>
        public double TargetVelocity {
            get { return _axis.TargetVelocity; }
            set {
                if(TargetVelocity == value)
                    return;
                _axis.TargetVelocity = value;
                RaisePropertyChanged(nameof(TargetVelocity));
            }
        }
    }
}
