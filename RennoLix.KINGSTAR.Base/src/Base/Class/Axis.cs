/*
 * Keeps a client-side mirror of one motion axis in the runtime, exposing its identity,
 * configuration and live status as properties that raise PropertyChanged when a cached value
 * changes. Many configuration setters write to the runtime through container.motion or
 * container.aPI first, and update the cache only after that call returns without error. Values
 * flow the other way through UpdateConfiguration, which reads a fixed list of parameters, and
 * UpdateStatus, which copies a status snapshot. Nested settings objects forward single-member
 * edits to the runtime through the *_SendProperty handlers wired in the constructor, and the
 * shared _updating flag keeps values being read from being sent back while UpdateConfiguration
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Reflection;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;


namespace RennoLix.KINGSTAR.Base.Class
{
    public partial class Axis : IAxis, IModule, INotifyPropertyChanged
    {
        #region IAxis implementation

        /// <summary>
        /// Get module type
        /// </summary>
        public ModuleType Type
        {
            // This is constant for every Axis. The switch send handlers read it through
            // IModule.Type, so assigning an axis as a switch module stores type code 0 rather than
            // the IO code 1.
            get { return ModuleType.Axis; } 
        }

        /// <summary>
        /// Unique name of the axis
        /// </summary>
        public string Name
        {
            // Assigned once in the constructor from the configuration status returned by
            // GetAxisByIndex. It stays null if that read failed, because the assignment sits
            // inside the success branch.
            get; internal set;
        }

        /// <summary>
        /// Vendor Id of an EtherCAT slave
        /// </summary>
        public UInt32 VendorId
        { 
            // VendorId, ProductCode, RevisionNumber and SerialNumber are copied from the
            // configuration status in the constructor and keep their default 0 when that read
            // failed. The internal setters let other code in the assembly change them without any
            // runtime call or PropertyChanged event.
            get; internal set; 
        }

        /// <summary>
        /// Product Code of an EtherCAT slave
        /// </summary>
        public UInt32 ProductCode
        {
            get; internal set; 
        }

        /// <summary>
        /// Revision number of an EtherCAT slave
        /// </summary>
        public UInt32 RevisionNumber
        {
            get; internal set; 
        }

        /// <summary>
        /// Serial number of an EtherCAT slave
        /// </summary>
        public UInt32 SerialNumber
        {
            get; internal set; 
        }

        /// <summary>
        /// Slot number of an EtherCAT slave
        /// </summary>
		public Int32 SlotId
		{
            // Copied from the configuration status in the constructor like the vendor fields; no
            // later refresh touches it, so it reflects the configuration at construction time.
            get; internal set; 
		}

        /// <summary>
        /// EtherCAT slave associated with the axis
        /// </summary>
        public ISlave Slave
        {
            // Null when the configured slave id fell outside the container's slave list, or when
            // the configuration read failed; in the first case the constructor also marks the axis
            // as simulated.
            get { return _slave; }
        }

        /// <summary>
        /// Physical EtherCAT address of the associated slave
        /// </summary>
        public UInt16 PhysAddress
        {
            // PhysAddress and AliasAddress have private setters and are assigned only in the
            // constructor, so they do not follow configuration changes made after the axis was
            // created.
            get; private set;
        }

        /// <summary>
        /// EtherCAT address of an associated slave (when configured with explicit addressing)
        /// </summary>
        public UInt16 AliasAddress
        { 
            get; private set; 
        }

        /// <summary>
        /// Position in the EtherCAT ring of a slave (when configured with explicit addressing)
        /// </summary>
		public UInt16 ExplicitId
		{
            // Set from the configuration status in the constructor; the internal setter changes
            // only this cached value and sends nothing to the runtime.
            get; internal set; 
		}

        /// <summary>
        /// The state of the axis
        /// </summary>
        public AxisState State
        {
            // Returns the cached state written by UpdateStatus; it does not query the runtime.
            get { return _state; }
            internal set
            {
                // Equal values return early, so UpdateStatus, which assigns State on every status
                // copy, raises the event only on an actual state transition.
                if (_state == value)
                    return;
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// User defined alias
        /// </summary>
        public Int32 Alias
        {
            // Returns the cached alias; the runtime is read only by the constructor and
            // UpdateConfiguration.
            get { return _alias; }
            set
            {
                // An unchanged alias makes no runtime call and raises no event.
                if (value == _alias)
                    return;

                // The runtime is addressed by Index here, because in alias mode IndexAlias still
                // returns the old alias until _alias is replaced below.
                KsError ret = container.aPI.WriteAxisAlias(Index, value);
                if (ret != KsError.errNoError)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, ret);

                // The cache changes only after the write succeeded, so a failed write leaves both
                // Alias and IndexAlias as they were and the exception reports the accessor name
                // set_Alias.
                _alias = value;
                OnPropertyChanged("Alias");

                // In alias mode IndexAlias follows Alias, so its listeners are told too. Example:
                // with container.Alias true and the alias changed from 5 to 7, every later runtime
                // call from this axis addresses 7.
                if (container.Alias)
                    OnPropertyChanged("IndexAlias");
            }
        }

        /// <summary>
        /// Axis index for the system.
        /// </summary>
        public int Index
        {
            // Fixed at construction from the axisIndex argument; nothing in the class changes it
            // afterwards.
            get; private set;
        }

        /// <summary>
        /// User defined alias used for reference purpose or the index if no alias is defined.
        /// </summary>
        public int IndexAlias
        {
            // Runtime calls in this file, apart from the alias reads and write, address the axis
            // by this value, so the subsystem-wide container.Alias flag decides whether the
            // runtime sees the user alias or the index. Example: Index 2 and Alias 10 give 10 in
            // alias mode and 2 otherwise.
            get
            {
                if (container.Alias)
                    return Alias;
                else
                    return Index;
            }
        }

        /// <summary>
        /// The hardware resolution (in bits).
        /// </summary>
        public UInt32 Resolution
        {
            // Copied from the configuration in the constructor and cast to uint; it is 0 if that
            // read failed, and the constructor passes it to McProfileSettings.Default to build the
            // default profile.
            get; private set;
        }

        /// <summary>
        /// The list of available control modes
        /// </summary>
        public ReadOnlyCollection<McControlMode> AvailableControlModes
        {
            get
            {
                // ReadOnlyCollection wraps the list instead of copying it, and a new wrapper is
                // built on each get. UpdateConfiguration replaces _availableControlModes with a
                // new list, so a wrapper fetched earlier keeps showing the old modes.
                return new ReadOnlyCollection<McControlMode>(_availableControlModes);
            }
        }

        /// <summary>
        /// Current control mode
        /// </summary>
        public McControlMode ControlMode
        {
            // Changing the mode on the runtime goes through SetControlMode; this internal setter
            // only refreshes the cache and its event.
            get { return _controlMode; }
            internal set
            {
                // Equal values return early, so no event is raised when UpdateConfiguration or
                // other callers assign the mode already cached.
                if (value == _controlMode)
                    return;

                _controlMode = value;
                OnPropertyChanged("ControlMode");
            }
        }

        /// <summary>
        /// Use to convert from unit into increment and from increment to unit.
        /// </summary>
        public UnitConversion Unit
        {
            // Returns the cached instance itself, so callers editing its members directly reach
            // the runtime through _unit_SendProperty.
            get { return _unit; }
            set
            {
                // Members are copied into the existing _unit instead of replacing it, so its
                // Sender stays wired to _unit_SendProperty, which writes numerator, denominator
                // and invert each as its own count-per-unit parameter.
                _unit.Numerator    = value.Numerator;
                _unit.Denominator  = value.Denominator;
                _unit.Invert       = value.Invert;
                // There is no equality check, so every assignment raises the event even if the
                // three values were already cached.
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Use to convert from unit into increment and from increment to unit for second feedback
        /// </summary>
        public UnitConversion SecondEncoder
        {
            // Returns the cached instance whose Sender is _secondEncoderUnit_SendProperty, which
            // targets the secondary count-per-unit parameters.
            get { return _secondEncoderUnit; }
            set
            {
                // Copying members keeps the same object and its Sender; replacing the instance
                // would leave the new object unconnected to the runtime.
                _secondEncoderUnit.Numerator    = value.Numerator;
                _secondEncoderUnit.Denominator  = value.Denominator;
                _secondEncoderUnit.Invert       = value.Invert;
                // Like Unit, no equality check precedes this, so each assignment raises the event.
                OnPropertyChanged("SecondEncoder");
            }
        }

        /// <summary>
        /// Enable internal conversion into real unit used for velocity and acceleration.
        /// </summary>
        public bool UnitConversion
        {
            get { return _unitConversion; }
            set
            {
                // Equal values return early with no runtime call.
                if (value == _unitConversion)
                    return;

                // EnableAxisUnitConversion is called before caching; on error the exception
                // carries the accessor name set_UnitConversion and the cached flag stays
                // unchanged.
                KsError ret = container.motion.EnableAxisUnitConversion(IndexAlias, value);
                if (ret != KsError.errNoError)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, ret);

                _unitConversion = value;
                OnPropertyChanged("UnitConversion");
            }
        }

        /// <summary>
        /// Apply reverse torque
        /// </summary>
        public McPolarity TorqueReverse 
        {
            // Cached from this setter and refreshed by UpdateConfiguration from
            // mcTorquePolarityReverse.
            get { return _torqueReverse; }
            set
            {
                if (value == _torqueReverse)
                    return;

                // The cache takes the requested polarity once this call returns; the next
                // UpdateConfiguration rereads mcTorquePolarityReverse and replaces the cache if
                // the runtime holds another value.
                container.motion.SetAxisTorquePolarity(IndexAlias, value);

                _torqueReverse = value;
                OnPropertyChanged("TorqueReverse");
            }
        }

        /// <summary>
        /// Main feedback
        /// </summary>
        public McEncoder Encoder 
        {
            // The encoder is cached from this setter only; UpdateConfiguration does not read it
            // back from the runtime.
            get { return _encoder; }
            set
            {
                if (value == _encoder)
                    return;

                // SetAxisEncoder is called before the cache changes, and the cached value and
                // event follow the requested encoder once the call returns.
                container.motion.SetAxisEncoder(IndexAlias, value);

                _encoder = value;
                OnPropertyChanged("Encoder");
            }
        }

        /// <summary>
        /// PLC module parameters used to home the axis
        /// </summary>
        public Switch HomeSwitch 
        {
            // There is no setter: the three switches are single instances created in the
            // constructor and configured by editing their members, which their Senders forward to
            // the runtime.
            get { return _homeSwitch; }
        }

        /// <summary>
        /// PLC module parameters used for positive overtravel
        /// </summary>
        public Switch PositiveLimit 
        {
            // Edits to this instance reach the runtime through _positiveLimit_SendProperty.
            get { return _positiveLimit; }
        }

        /// <summary>
        /// PLC module parameters used for negative overtravel
        /// </summary>
        public Switch NegativeLimit 
        {
            // Edits to this instance reach the runtime through _negativeLimit_SendProperty.
            get { return _negativeLimit; }
        }

        /// <summary>
        /// Trajectory profile and error parameters
        /// </summary>
        public McProfileSettings MotionProfile 
        {
            // Returns the cached instance, so member edits are forwarded individually by
            // _motionProfile_SendProperty.
            get { return _motionProfile; }
            set
            {
                // The eight members are copied into the existing _motionProfile so its Sender
                // stays attached; replacing the instance would drop that wiring.
                _motionProfile.ProfileType              = value.ProfileType;
                _motionProfile.MinimumFollowingError    = value.MinimumFollowingError;
                _motionProfile.MaximumFollowingError    = value.MaximumFollowingError;
                _motionProfile.MaximumVelocity          = value.MaximumVelocity;
                _motionProfile.Acceleration             = value.Acceleration;
                _motionProfile.Deceleration             = value.Deceleration;
                _motionProfile.Jerk                     = value.Jerk;
                _motionProfile.Jolt                     = value.Jolt;

                // The eight parameters are then written one by one with mcImmediately, the profile
                // type as its Int32 code and the rest as Double. The next UpdateConfiguration
                // reads the same eight parameters back into the cache.
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMotionProfileType, (Int32)value.ProfileType, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMinimumFollowingError, (Double)value.MinimumFollowingError, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMaximumFollowingError, (Double)value.MaximumFollowingError, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMaximumVelocity, (Double)value.MaximumVelocity, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcAcceleration, (Double)value.Acceleration, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcDeceleration, (Double)value.Deceleration, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcJerk, (Double)value.Jerk, McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcJolt, (Double)value.Jolt, McExecutionMode.mcImmediately);

                // No equality check precedes this, so every assignment writes all eight parameters
                // and raises the event.
                OnPropertyChanged("MotionProfile");
            }
        }

        /// <summary>
        /// Multiplicative factors to the motion profile
        /// </summary>
        public McOverride Override
        {
            // Returns the cached instance whose Sender is _override_SendProperty.
            get { return _override; }
            set
            {
                // Enable is cleared before the factors change and restored last. Under
                // _override_SendProperty's rules, clearing sends 1, 1, 1, the factor edits are not
                // forwarded while disabled, and restoring true sends the three new factors in one
                // call. Example: assigning factors 0.5, 0.8, 1 with Enable true ends with one
                // write of 0.5, 0.8, 1.
                _override.Enable                = false;
                _override.VelocityFactor        = value.VelocityFactor;
                _override.AccelerationFactor    = value.AccelerationFactor;
                _override.JerkFactor            = value.JerkFactor;
                _override.Enable                = value.Enable;

                OnPropertyChanged("Override");
            }
        }

        /// <summary>
        /// Delay feedback related value by this time
        /// </summary>
        public Double FeedbackDelay 
        {
            // Refreshed by UpdateConfiguration from mcFeedbackDelay.
            get { return _feedbackDelay; }
            set
            {
                // Assigning the cached value does nothing, including no event.
                if (value == _feedbackDelay)
                    return;

                // _feedbackDelayIn is the last value exchanged with the runtime. Matching it means
                // the runtime already holds this value, so only the cache and the event change.
                // UpdateConfiguration sets _feedbackDelayIn before assigning FeedbackDelay to land
                // here: runtime 2.5 and cache 0 give a cache-only update to 2.5.
                if (value == _feedbackDelayIn)
                {
                    _feedbackDelay = value;
                    OnPropertyChanged("FeedbackDelay");
                }
                else
                {
                    // Any other value is written to mcFeedbackDelay; on error the exception leaves
                    // both fields unchanged.
                    KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcFeedbackDelay, value, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                    // Both fields move together, so assigning the same value again hits the first
                    // check and returns.
                    _feedbackDelay   = value;
                    _feedbackDelayIn = value;
                    OnPropertyChanged("FeedbackDelay");
                }
            }
        }

        /// <summary>
        /// PID gains to control the velocity of the axis
        /// </summary>
        public McPidSettings VelocityPid 
        {
            // Returns the cached instance wired to _velocityPid_SendProperty.
            get { return _velocityPid; }
            set
            {
                // All fourteen members are copied into the existing instance, which keeps its
                // Sender and the reference callers already hold.
                _velocityPid.KP                     = value.KP;
                _velocityPid.KI                     = value.KI;
                _velocityPid.KILimitPercent         = value.KILimitPercent;
                _velocityPid.KD                     = value.KD;
                _velocityPid.KV                     = value.KV;			
                _velocityPid.KAA                    = value.KAA;			
                _velocityPid.KAD                    = value.KAD;			
                _velocityPid.KJ                     = value.KJ;			
                _velocityPid.ReducedGainsDelay      = value.ReducedGainsDelay;	
                _velocityPid.RgFactor               = value.RgFactor;	
                _velocityPid.KIStoppedOnly          = value.KIStoppedOnly;	
                _velocityPid.KDUseSecondEncoder     = value.KDUseSecondEncoder;		
                _velocityPid.MinimumOutput          = value.MinimumOutput;	
                _velocityPid.MaximumOutput          = value.MaximumOutput;	

                // All fourteen values are then written as Double parameters, the two flags as 1 or
                // 0. KIStoppedOnly true goes out as 1.0, which matches UpdateConfiguration's rule
                // that only an exact 1 reads back as true.
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKP                  , (Double) value.KP                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKI                  , (Double) value.KI                     , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKILimitPercent      , (Double) value.KILimitPercent         , McExecutionMode.mcImmediately);			
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKD                  , (Double) value.KD                     , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKV                  , (Double) value.KV                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAA                 , (Double) value.KAA                    , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAD                 , (Double) value.KAD                    , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKJ                  , (Double) value.KJ                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityReducedGainsDelay   , (Double) value.ReducedGainsDelay      , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityRgFactor            , (Double) value.RgFactor               , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKIStoppedOnly       , (Double)(value.KIStoppedOnly ? 1 : 0) , McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKDUseSecondEncoder  , (Double)(value.KDUseSecondEncoder ? 1 : 0), McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMinimumOutput       , (Double) value.MinimumOutput          , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMaximumOutput       , (Double) value.MaximumOutput          , McExecutionMode.mcImmediately);			

                // No equality check precedes this, so each assignment sends every gain and raises
                // the event.
                OnPropertyChanged("VelocityPid");
            }
        }

        /// <summary>
        /// PID gains to control the torque of the axis
        /// </summary>
        public McPidSettings TorquePid 
        {
            // Returns the cached instance wired to _torquePid_SendProperty.
            get { return _torquePid; }
            set
            {
                // Copied member by member into the existing instance for the same reason as
                // VelocityPid.
                _torquePid.KP                       = value.KP;
                _torquePid.KI                       = value.KI;
                _torquePid.KILimitPercent           = value.KILimitPercent;
                _torquePid.KD                       = value.KD;
                _torquePid.KV                       = value.KV;			
                _torquePid.KAA                      = value.KAA;			
                _torquePid.KAD                      = value.KAD;			
                _torquePid.KJ                       = value.KJ;			
                _torquePid.ReducedGainsDelay        = value.ReducedGainsDelay;	
                _torquePid.RgFactor                 = value.RgFactor;	
                _torquePid.KIStoppedOnly            = value.KIStoppedOnly;	
                _torquePid.KDUseSecondEncoder       = value.KDUseSecondEncoder;		
                _torquePid.MinimumOutput            = value.MinimumOutput;	
                _torquePid.MaximumOutput            = value.MaximumOutput;	

                // The torque-loop parameters mirror the velocity-loop writes one for one, with the
                // two flags encoded as 1 or 0.
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKP                    , (Double) value.KP                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKI                    , (Double) value.KI                     , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKILimitPercent        , (Double) value.KILimitPercent         , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKD                    , (Double) value.KD                     , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKV                    , (Double) value.KV                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAA                   , (Double) value.KAA                    , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAD                   , (Double) value.KAD                    , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKJ                    , (Double) value.KJ                     , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueReducedGainsDelay     , (Double) value.ReducedGainsDelay      , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueRgFactor              , (Double) value.RgFactor               , McExecutionMode.mcImmediately);	
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKIStoppedOnly         , (Double)(value.KIStoppedOnly ? 1 : 0) , McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKDUseSecondEncoder    , (Double)(value.KDUseSecondEncoder ? 1 : 0), McExecutionMode.mcImmediately);
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMinimumOutput         , (Double) value.MinimumOutput          , McExecutionMode.mcImmediately);				
                container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMaximumOutput         , (Double) value.MaximumOutput          , McExecutionMode.mcImmediately);			

                // As with VelocityPid, every assignment sends all fourteen values and raises the
                // event.
                OnPropertyChanged("TorquePid");
            }
        }

        /// <summary>
        /// The current control status of the axis
        /// </summary>
        public IControlStatus ControlStatus
        {
            // The same ControlStatus instance serves for the axis's lifetime; UpdateStatus
            // refreshes its actual and set values.
            get { return motionStatus; }
        }

        /// <summary>
        /// The current io status of the axis
        /// </summary>
        public IIoStatus IoStatus
        {
            // The same IoStatus instance serves for the axis's lifetime; UpdateStatus refreshes
            // its digital input and output words.
            get { return ioStatus; }
        }

        #endregion

        #region IKSDevice implementation

        /// <summary>
        /// Torque offset
        /// </summary>
        public Double TorqueOffset
        {
            // Not read by UpdateConfiguration, so the cache reflects only this setter and its
            // constructor seed of 0.
            get { return _torqueOffset; }
            set
            { 
                // Assigning the cached value returns without a runtime call.
                if (value == _torqueOffset)
                    return;

                // _torqueOffsetIn starts at 0 and is moved only by the write branch below, so it
                // marks the last value sent to the runtime; matching it updates only the cache and
                // the event.
                if (value == _torqueOffsetIn)
                {
                    _torqueOffset = value;
                    OnPropertyChanged("TorqueOffset");
                }
                else
                {
                    // SetAxisTorqueOffset reports a KsError directly rather than a command status;
                    // on error both fields keep their previous values.
                    KsError ret = container.motion.SetAxisTorqueOffset(IndexAlias, value);
                    if (ret != KsError.errNoError)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, ret);

                    // Example: assigning 3 writes 3 and sets both fields to 3; assigning 3 again
                    // returns at the first check.
                    _torqueOffset   = value;
                    _torqueOffsetIn = value;
                    OnPropertyChanged("TorqueOffset");
                }
            }
        }

        /// <summary>
        /// Maximum torque
        /// </summary>
        public Int16 MaxTorque 
        {
            // Int16, cached from this setter only; UpdateConfiguration does not read it back.
            get { return _maxTorque; }
            set
            {
                // Equal values return early without touching the runtime.
                if (value == _maxTorque)
                    return;

                // _maxTorqueIn keeps its default 0 until the first successful write and then
                // tracks the last value sent; matching it updates only the cache.
                if (value == _maxTorqueIn)
                {
                    _maxTorque = value;
                    OnPropertyChanged("MaxTorque");
                }
                else
                {
                    // The write goes through the aPI layer rather than the motion layer, and the
                    // cache changes only if it succeeds.
                    KsError ret = container.aPI.WriteAxisMaxTorque(IndexAlias, value);
                    if (ret != KsError.errNoError)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, ret);

                    _maxTorque   = value;
                    _maxTorqueIn = value;
                    OnPropertyChanged("MaxTorque");
                }
            }
        }

        /// <summary>
        /// Maximum current
        /// </summary>
        public Int16 MaxCurrent 
        {
            // Same three-field rule as MaxTorque, using _maxCurrentIn and WriteAxisMaxCurrent.
            get { return _maxCurrent; }
            set
            {
                // Assigning the cached value makes no runtime call.
                if (value == _maxCurrent)
                    return;

                if (value == _maxCurrentIn)
                {
                    _maxCurrent = value;
                    OnPropertyChanged("MaxCurrent");
                }
                else
                {
                    // On error the exception carries set_MaxCurrent and both cached fields stay as
                    // they were.
                    KsError ret = container.aPI.WriteAxisMaxCurrent(IndexAlias, value);
                    if (ret != KsError.errNoError)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, ret);

                    _maxCurrent   = value;
                    _maxCurrentIn = value;
                    OnPropertyChanged("MaxCurrent");
                }
            }
        }

        #endregion

        #region Additional property

        #region McAxisStatus properties

        /// <summary>
        /// Direction of the axis
        /// </summary>
        public McDirection Direction
        {
            // This and the status flags below have private setters and are assigned by
            // UpdateStatus; each raises PropertyChanged only when the value actually differs.
            get { return _direction; }
            private set
            {
                // The inequality test keeps repeated status copies from flooding listeners with
                // identical events.
                if(value != _direction)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// The state of the motion control
        /// </summary>
        public McMotionState MotionState
        {
            // Copied from AxisStatus.Motion on each UpdateStatus call.
            get { return _motionState; }
            private set
            {
                if (value != _motionState)
                {
                    _motionState = value;
                    OnPropertyChanged("MotionState");
                }
            }
        }

        /// <summary>
        /// Home switch state
        /// </summary>
        public Boolean HomeAbsSwitch
        {
            // Reflects the home switch state reported in the status snapshot, not a value read
            // from the HomeSwitch configuration.
            get { return _homeAbsSwitch; }
            private set
            {
                if (value != _homeAbsSwitch)
                {
                    _homeAbsSwitch = value;
                    OnPropertyChanged("HomeAbsSwitch");
                }
            }
        }

        /// <summary>
        /// Positive limit switch state
        /// </summary>
        public Boolean LimitSwitchPositive
        {
            get { return _limitSwitchPositive; }
            private set
            {
                if (value != _limitSwitchPositive)
                {
                    _limitSwitchPositive = value;
                    OnPropertyChanged("LimitSwitchPositive");
                }
            }
        }

        /// <summary>
        /// Negative limit switch state
        /// </summary>
        public Boolean LimitSwitchNegative
        {
            get { return _limitSwitchNegative; }
            private set
            {
                if (value != _limitSwitchNegative)
                {
                    _limitSwitchNegative = value;
                    OnPropertyChanged("LimitSwitchNegative");
                }
            }
        }

        /// <summary>
        /// Is the axis in simulation mode
        /// </summary>
        public Boolean Simulation
        {
            // The constructor sets this to true when no slave matches the configured slave id; the
            // next UpdateStatus overwrites it with the runtime's own flag.
            get { return _simulation; }
            private set
            {
                if (value != _simulation)
                {
                    _simulation = value;
                    OnPropertyChanged("Simulation");
                }
            }
        }

        /// <summary>
        /// Is the communication ready
        /// </summary>
        public Boolean CommunicationReady
        {
            // Copied from the status snapshot like the other private flags.
            get { return _communicationReady; }
            private set
            {
                if (value != _communicationReady)
                {
                    _communicationReady = value;
                    OnPropertyChanged("CommunicationReady");
                }
            }
        }

        /// <summary>
        /// Is the drive ready for power on
        /// </summary>
        public Boolean ReadyForPowerOn
        {
            get { return _readyForPowerOn; }
            private set
            {
                if (value != _readyForPowerOn)
                {
                    _readyForPowerOn = value;
                    OnPropertyChanged("ReadyForPowerOn");
                }
            }
        }

        /// <summary>
        /// Is the drive power on
        /// </summary>
        public Boolean PowerOn
        {
            get { return _powerOn; }
            private set
            {
                if (value != _powerOn)
                {
                    _powerOn = value;
                    OnPropertyChanged("PowerOn");
                }
            }
        }

        /// <summary>
        /// Has the axis been homed
        /// </summary>
        public Boolean IsHomed
        {
            // Unlike its neighbours the setter is internal, so other code in the assembly can set
            // it; UpdateStatus overwrites it again on the next status copy.
            get { return _isHomed; }
            internal set
            {
                if (value != _isHomed)
                {
                    _isHomed = value;
                    OnPropertyChanged("IsHomed");
                }
            }
        }

        /// <summary>
        /// Has the drive a warning
        /// </summary>
        public Boolean Warning
        {
            get { return _warning; }
            private set
            {
                if (value != _warning)
                {
                    _warning = value;
                    OnPropertyChanged("Warning");
                }
            }
        }

        /// <summary>
        /// Last axis error if any
        /// </summary>
        public UInt16 Error
        {
            // The UInt16 comes from AxisStatus.MotionError in UpdateStatus; the event fires only
            // when the code changes.
            get { return _error; }
            private set
            {
                if (value != _error)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// Axis is authorized to move in the positive direction
        /// </summary>
        public Boolean PowerOnPositive
        {
            // PowerOnPositive and PowerOnNegative come from the status snapshot; commanding them
            // goes through Power with its enablePositive and enableNegative arguments.
            get { return _powerOnPositive; }
            private set
            {
                if (value != _powerOnPositive)
                {
                    _powerOnPositive = value;
                    OnPropertyChanged("PowerOnPositive");
                }
            }
        }

        /// <summary>
        /// Axis is authorized to move in the positive negative
        /// </summary>
        public Boolean PowerOnNegative
        {
            get { return _powerOnNegative; }
            private set
            {
                if (value != _powerOnNegative)
                {
                    _powerOnNegative = value;
                    OnPropertyChanged("PowerOnNegative");
                }
            }
        }

        /// <summary>
        /// Interpolation cycle time in milliseconds
        /// </summary>
        public Double Interpolation
        {
            // Seeded in the constructor from the configuration's cycle time and refreshed by
            // UpdateConfiguration from mcInterpolationTime.
            get { return _interpolation; }
            set
            {
                // An equal value skips both the runtime call and the event.
                if (value != _interpolation)
                {
                    // Sent through SetAxisInterpolation rather than SetAxisParameter; on error the
                    // exception leaves the cache unchanged.
                    KsCommandStatus command = container.motion.SetAxisInterpolation(IndexAlias, value);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                    _interpolation = value;
                    OnPropertyChanged("Interpolation");
                }
            }
        }

        /// <summary>
        /// Coefficient “p” converts a position value to a velocity value.
        /// It is also used to convert power values to torque values.
        /// </summary>
        public Double PosToVelRatio
        {
            get { return _posToVelRatio; }
            set 
            {
                // Same three-way rule, with _posToVelRatioIn. The constructor seeds that field
                // with 1, and UpdateConfiguration refreshes it together with the cache. Until a
                // value has been read or written, assigning 1 therefore changes only the cache.
                if (value == _posToVelRatio)
                    return;

                if (value == _posToVelRatioIn)
                {
                    _posToVelRatio = value;
                    OnPropertyChanged("PosToVelRatio");
                }
                else
                {
                    // Any value that matches neither field is written to mcPosToVelRatio before
                    // either field changes.
                    KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPosToVelRatio, value, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                    // Both fields take the new value, so the next assignment of it returns at the
                    // first check.
                    _posToVelRatio   = value;
                    _posToVelRatioIn = value;
                    OnPropertyChanged("PosToVelRatio");
                }
            }
        }

        /// <summary>
        /// The slave internal home offset
        /// </summary>
        public double SlaveHomeOffset
        {
            // The internal setter refreshes only the cache; SetSlaveHomeOffset sends the value to
            // the runtime without touching this field, and UpdateConfiguration reads
            // mcSlaveHomeOffset back.
            get { return _slaveHomeOffset; }
            internal set
            {
                if (value == _slaveHomeOffset)
                    return;

                _slaveHomeOffset = value;
                OnPropertyChanged("SlaveHomeOffset");
            }
        }

        /// <summary>
        /// The slave Homing Mode configuration
        /// </summary>
        public Int32 SlaveHomingMode
        {
            // Cache only, like SlaveHomeOffset; UpdateConfiguration converts the Double parameter
            // to Int32, so 3.0 becomes 3.
            get { return _slaveHomingMode; }
            internal set
            {
                if (value == _slaveHomingMode)
                    return;

                _slaveHomingMode = value;
                OnPropertyChanged("SlaveHomingMode");
            }
        }

        /// <summary>
        /// If true, consider the slave position limit switches to be parameters for the axis
        /// in case the CoE are disconnected.
        /// </summary>
        public Boolean SlaveControlLimit
        {
            // Written as mcSlaveControlLimit with 1 or 0 and read back by UpdateConfiguration,
            // where only an exact 1 counts as true.
            get { return _slaveControlLimit; }
            set
            {
                if (value == _slaveControlLimit)
                    return;

                // On error the exception names set_SlaveControlLimit and the cache keeps its old
                // value.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSlaveControlLimit, value ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _slaveControlLimit = value;
                OnPropertyChanged("SlaveControlLimit");
            }
        }

        /// <summary>
        /// If true, enable the position lag monitoring (following error)
        /// </summary>
        public Boolean EnablePositionLagMonitoring
        {
            // Written here as mcEnablePosLagMonitoring; UpdateConfiguration refreshes the flag
            // from mcEnableFollowingErrorMonitoring.
            get { return _enablePositionLagMonitoring; }
            set 
            {
                if (value == _enablePositionLagMonitoring)
                    return;

                // The flag goes out as 1 or 0 and is cached only after the call succeeds.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnablePosLagMonitoring, value ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _enablePositionLagMonitoring = value;
                OnPropertyChanged("EnablePositionLagMonitoring");
            }
        }

        /// <summary>
        /// If true, the axis position wraps at ModuloValue.
        /// </summary>
        public Boolean EnableModulo
        {
            // Written and reread through mcEnableModuloAxis; it is set independently of
            // ModuloValue, so the two can be changed in either order.
            get { return _enableModulo; }
            set
            {
                if (value == _enableModulo)
                    return;

                // On error neither the cache nor the event changes.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnableModuloAxis, value ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _enableModulo = value;
                OnPropertyChanged("EnableModulo");
            }
        }

        /// <summary>
        /// The modulo of the axis position (in user unit)
        /// </summary>
        public Double ModuloValue
        {
            // Written and reread through mcModuloAxisValue, in user units per the property's own
            // description.
            get { return _moduloValue; }
            set
            {
                if (value == _moduloValue)
                    return;

                // A failed write throws before the cache is touched.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcModuloAxisValue, value, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _moduloValue = value;
                OnPropertyChanged("ModuloValue");
            }
        }

        /// <summary>
        /// Positive limit (in user unit)
        /// </summary>
        public Double PositiveSoftLimit 
        {
            // Written here as mcSoftLimitPositive; UpdateConfiguration refreshes it from
            // mcSoftwareLimitPositive.
            get { return _positiveSoftLimit; }
            set
            {
                if (value == _positiveSoftLimit)
                    return;

                // The cached limit changes only after the runtime accepted the value.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSoftLimitPositive, value, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _positiveSoftLimit = value;
                OnPropertyChanged("PositiveSoftLimit");
            }
        }

        /// <summary>
        /// Negative limit (in user unit)
        /// </summary>
        public Double NegativeSoftLimit 
        {
            // Written here as mcSoftLimitNegative; UpdateConfiguration refreshes it from
            // mcSoftwareLimitNegative.
            get { return _negativeSoftLimit; }
            set
            {
                if (value == _negativeSoftLimit)
                    return;

                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSoftLimitNegative, value, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _negativeSoftLimit = value;
                OnPropertyChanged("NegativeSoftLimit");
            }
        }

        /// <summary>
        /// If true, enable the positive soft limit
        /// </summary>
        public Boolean EnablePositiveSoftLimit 
        {
            // Written here as mcEnableLimitPositive with 1 or 0; UpdateConfiguration refreshes it
            // from mcEnableSoftwareLimitPositive.
            get { return _enablePositiveSoftLimit; }
            set
            {
                if (value == _enablePositiveSoftLimit)
                    return;

                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnableLimitPositive, value ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _enablePositiveSoftLimit = value;
                OnPropertyChanged("EnablePositiveSoftLimit");
            }
        }

        /// <summary>
        /// If true, enable the negative soft limit
        /// </summary>
        public Boolean EnableNegativeSoftLimit 
        {
            // Written here as mcEnableLimitNegative; UpdateConfiguration refreshes it from
            // mcEnableSoftwareLimitNegative.
            get { return _enableNegativeSoftLimit; }
            set
            {
                if (value == _enableNegativeSoftLimit)
                    return;

                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnableLimitNegative, value ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

                _enableNegativeSoftLimit = value;
                OnPropertyChanged("EnableNegativeSoftLimit");
            }
        }
        #endregion

        #endregion

        #region Internal Member

        /// <summary>
        /// Holds only modeManual until the first successful GetAxisAvailableControlModes call
        /// replaces it.
        /// </summary>
        private IList<McControlMode> _availableControlModes = new List<McControlMode>() { McControlMode.modeManual };
        
        /// <summary>
        /// The owning subsystem: it supplies the motion and aPI layers, the Alias mode flag and the
        /// Slaves, Axes and IoModules lists used to resolve switch modules.
        /// </summary>
        internal readonly BaseSubsystem container;
        /// <summary>
        /// Created in the constructor with this axis and the container; its set-point fields are
        /// seeded in the constructor and refreshed by UpdateStatus.
        /// </summary>
        private readonly ControlStatus motionStatus;
        private readonly IoStatus ioStatus;

        /// <summary>
        /// Resolved once in the constructor from the configured slave id; null means no matching
        /// slave.
        /// </summary>
        private Slave       _slave;

        #region IAxis property cache

        private AxisState   _state;
        /// <summary>
        /// Internal, so the constructor and UpdateConfiguration can write it without going through
        /// the Alias setter, which would send the value back to the runtime.
        /// </summary>
        internal Int32      _alias;
        private McControlMode    _controlMode;
        private UnitConversion     _unit;
        private UnitConversion     _secondEncoderUnit;
        private Boolean     _unitConversion;
        private McPolarity  _torqueReverse;
        private McEncoder   _encoder;
        private Switch      _homeSwitch;
        private Switch      _positiveLimit;
        private Switch      _negativeLimit;
        private McProfileSettings _motionProfile;
        private McOverride  _override;
        private Double      _feedbackDelay;
        /// <summary>
        /// Last feedback delay exchanged with the runtime, used by the FeedbackDelay setter to tell
        /// a refresh from a user change.
        /// </summary>
        private Double      _feedbackDelayIn;
        private McPidSettings _velocityPid;
        private McPidSettings _torquePid;


        #endregion

        #region IKSDevice property cache

        private Double  _torqueOffset;
        /// <summary>
        /// The In fields mark the last value written to the runtime; they start at 0 and only the
        /// write branch of their setter moves them.
        /// </summary>
        private Double  _torqueOffsetIn;
        private Int16   _maxTorque;
        private Int16   _maxTorqueIn;
        private Int16   _maxCurrent;
        private Int16   _maxCurrentIn;
        #endregion

        #region Additional property cache

        #region McAxisStatus property cache

        private McDirection _direction;
        private McMotionState _motionState;
        private Boolean _homeAbsSwitch;
        private Boolean _limitSwitchPositive;
        private Boolean _limitSwitchNegative;
        private Boolean _simulation;
        private Boolean _communicationReady;
        private Boolean _readyForPowerOn;
        private Boolean _powerOn;
        private Boolean _isHomed;
        private Boolean _warning;
        private UInt16 _error;
        private Boolean _powerOnPositive;
        private Boolean _powerOnNegative;

        private Double  _interpolation;
        private Double  _posToVelRatio;
        /// <summary>
        /// Seeded with 1 in the constructor and refreshed by UpdateConfiguration together with
        /// _posToVelRatio.
        /// </summary>
        private Double  _posToVelRatioIn;
        private Double  _slaveHomeOffset;
        private Int32   _slaveHomingMode;
        private Boolean _slaveControlLimit;
        private Boolean _enablePositionLagMonitoring;
        private Double _positiveSoftLimit;
        private Double _negativeSoftLimit;
        private Boolean _enablePositiveSoftLimit;
        private Boolean _enableNegativeSoftLimit;
        private Boolean _enableModulo;
        private Double _moduloValue;
        #endregion

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize the axis
        /// </summary>
        /// <param name="kingstar"></param>
        /// <param name="axisIndex"></param>
        internal Axis(BaseSubsystem kingstar, Int32 axisIndex)
        {
            // Assigned first, because the alias read, IndexAlias and every later runtime call go
            // through it.
            container = kingstar;

            Index = axisIndex;
            // The alias is read by Index before anything uses IndexAlias, since in alias mode
            // GetAxisByIndex below must be addressed by the alias.
            var alias = container.aPI.ReadAxisAlias(Index);
            // Only a successful read that differs from the cache is applied, and it is written to
            // _alias directly because the Alias setter would write it back. A failed read keeps
            // the default 0.
            if (Alias != alias.Value && alias.ErrorId == KsError.errNoError && _alias != alias.Value)
            {
                _alias = alias.Value;
                OnPropertyChanged("Alias");
            }

            // Addressed by IndexAlias, so the alias loaded just above is already in effect when
            // alias mode is on.
            var configuration = container.aPI.GetAxisByIndex(IndexAlias);

            // The status objects are created before the seeding below writes their set-point
            // fields, and independently of whether the configuration read succeeded.
            motionStatus = new ControlStatus(this, container);
            ioStatus = new IoStatus(this, container);

            // On failure the identity fields keep their defaults, no slave is attached and
            // Simulation is left false.
            if(configuration.ErrorId == KsError.errNoError)
            {
                Name            = configuration.Value.Status.Name;
                VendorId        = configuration.Value.Status.VendorId; 
                ProductCode     = configuration.Value.Status.ProductCode; 
                RevisionNumber  = configuration.Value.Status.RevisionNumber; 
                SerialNumber    = configuration.Value.Status.SerialNumber; 
                // The resolution is cast to uint here and later feeds McProfileSettings.Default.
                Resolution      = (uint)configuration.Value.Resolution;
                SlotId          = configuration.Value.Status.SlotId;

                _slave = null;
                // Example: with three slaves, SlaveId 2 attaches Slaves[2], while SlaveId -1 or 3
                // leaves no slave and marks the axis simulated.
                if (configuration.Value.Status.SlaveId >= 0 && configuration.Value.Status.SlaveId < container.Slaves.Count)
                {
                    _slave = (Slave)container.Slaves[configuration.Value.Status.SlaveId];
                }
                else
                {
                    Simulation = true;
                }

                PhysAddress     = configuration.Value.Status.PhysAddress;
                AliasAddress    = configuration.Value.Status.AliasAddress; 
                ExplicitId      = configuration.Value.Status.ExplicitId;

                // The cycle time is cast to Int32 before being stored, so a fractional part is
                // dropped, 1.5 becoming 1; UpdateConfiguration then replaces it from
                // mcInterpolationTime when that read succeeds.
                _interpolation = (Int32)configuration.Value.Status.CycleTime;

            }

            // These seeds run whether or not the configuration read succeeded, and every set-point
            // pair starts at 0 so the first status copy fills both halves together.
            _posToVelRatioIn                = 1;
            _controlMode                    = McControlMode.modeManual;
            motionStatus._setPosition       = 0;
            motionStatus._setPositionIn     = 0;
            motionStatus._setVelocity       = 0;
            motionStatus._setVelocityIn     = 0;
            motionStatus._setTorque         = 0;
            motionStatus._setTorqueIn       = 0;
            _torqueOffset                   = 0;
            _torqueOffsetIn                 = 0;
            // The default profile depends on Resolution, which is 0 if the configuration read
            // failed.
            _motionProfile                  = McProfileSettings.Default(Resolution);
            // Each settings object is created and then given its handler as Sender, so later
            // member edits reach the runtime; the PID, unit and profile handlers ignore calls
            // while _updating is set.
            _motionProfile.Sender           = _motionProfile_SendProperty;
            _unit                           = new UnitConversion();
            _unit.Sender                    = _unit_SendProperty;
            _secondEncoderUnit              = new UnitConversion();
            _secondEncoderUnit.Sender       = _secondEncoderUnit_SendProperty;
            _positiveLimit                  = new Switch();
            _positiveLimit.Sender           = _positiveLimit_SendProperty;
            _negativeLimit                  = new Switch();
            _negativeLimit.Sender           = _negativeLimit_SendProperty;
            _homeSwitch                     = new Switch();
            _homeSwitch.Sender              = _homingSwitch_SendProperty;
            _velocityPid                    = new McPidSettings();
            _velocityPid.Sender             = _velocityPid_SendProperty;
            _torquePid                      = new McPidSettings();
            _torquePid.Sender               = _torquePid_SendProperty;
            _override                       = new McOverride();
            _override.Sender                = _override_SendProperty;

            // Runs last, once every cached object and Sender exists; its _updating flag keeps the
            // values it reads from being sent back through the guarded handlers.
            UpdateConfiguration();
        }

        #endregion

        #region Internal member

        /// <summary>
        /// Records the stamp passed to the last UpdateConfiguration call; the public overload
        /// stores 0.
        /// </summary>
        internal UInt64 ConfigurationStamp { get; set; }

        /// <summary>
        /// Update the status of the axis
        /// </summary>
        /// <param name="state"></param>
        internal void UpdateStatus(AxisStatus state)
        {
            // Update state
            State               = state.State;
            // Every status setter raises PropertyChanged only on change, so this method can run on
            // each status cycle and listeners see only real differences.
            Direction           = state.Direction;
            MotionState         = state.Motion;
            HomeAbsSwitch       = state.HomeAbsSwitch;
            LimitSwitchPositive = state.LimitSwitchPositive;
            LimitSwitchNegative = state.LimitSwitchNegative;
            Simulation          = state.Simulation;
            CommunicationReady  = state.CommunicationReady;
            ReadyForPowerOn     = state.ReadyForPowerOn;
            PowerOn             = state.PowerOn;
            IsHomed             = state.IsHomed;
            Warning             = state.Warning;
            PowerOnPositive     = state.PowerOnPositive;
            PowerOnNegative     = state.PowerOnNegative;
            Error               = state.MotionError;

            // Actual values have no In counterpart and are assigned directly.
            motionStatus.ActualPosition   = state.PositionActualValue;
            motionStatus.SecondPosition   = state.PositionSecondValue;
            // Each In field is stored before its property, the same order UpdateConfiguration uses
            // for _feedbackDelayIn and FeedbackDelay, so the set point is first recorded as the
            // value the runtime already holds.
            motionStatus._setPositionIn   = state.PositionSetValue;
            motionStatus.SetPosition      = state.PositionSetValue;
            motionStatus.FollowingError   = state.FollowingError;
            motionStatus.ActualVelocity   = state.VelocityActualValue;
            motionStatus._setVelocityIn   = state.VelocitySetValue;
            motionStatus.SetVelocity      = state.VelocitySetValue;
            motionStatus.ActualTorque     = state.TorqueActualValue;
            motionStatus._setTorqueIn     = state.TorqueSetValue;
            motionStatus.SetTorque        = state.TorqueSetValue;
            // The actual current is narrowed to Int16 to fit ControlStatus.ActualCurrent.
            motionStatus.ActualCurrent    = (Int16)state.ActualCurrent;

            // The digital words follow the same order: the In field first, then the property.
            ioStatus._digitalInputsIn   = state.DigitalInputs;
            ioStatus.DigitalInputs      = state.DigitalInputs;
            ioStatus._digitalOutputsIn  = state.DigitalOutputs;
            ioStatus.DigitalOutputs     = state.DigitalOutputs;
        }

        /// <summary>
        /// Call kingstar API to update configuration
        /// </summary>
        public void UpdateConfiguration()
        {
            // The public overload records stamp 0.
            UpdateConfiguration(0);
        }

        /// <summary>
        /// Call kingstar API to update configuration
        /// </summary>
        internal void UpdateConfiguration(UInt64 stamp)
        {
            // The stamp is stored before any read, so it is set even if a later runtime call
            // throws.
            ConfigurationStamp = stamp;

            // While true, the override, PID, unit and profile handlers return at once, so cache
            // updates below are not written back to the runtime.
            _updating = true;

            // Same rule as the constructor: read by Index, apply only a successful, different
            // value, and bypass the Alias setter.
            var alias = container.aPI.ReadAxisAlias(Index);
            if (Alias != alias.Value && alias.ErrorId == KsError.errNoError && _alias != alias.Value)
            {
                _alias = alias.Value;
                OnPropertyChanged("Alias");
            }

            // Every block below follows one rule: a failed read leaves the cached value as it was,
            // and a successful read replaces it only when it differs.
            var params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcInterpolationTime);
            if (params_double.ErrorId == KsError.errNoError && _interpolation != params_double.Value)
            {
                _interpolation = params_double.Value;
                OnPropertyChanged("Interpolation");
            }

            // The list is replaced wholesale and no event is raised for AvailableControlModes.
            var availableControlModes = container.motion.GetAxisAvailableControlModes(IndexAlias);
            if (availableControlModes.ErrorId == KsError.errNoError)
            {
                _availableControlModes = availableControlModes.Value.ToList();
            }
            // The Double parameter is converted to the enum by truncation, so 2.0 maps to control
            // mode code 2.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcControlMode);
            if (params_double.ErrorId == KsError.errNoError && _controlMode != (McControlMode)params_double.Value)
            {
                _controlMode = (McControlMode)params_double.Value;
                OnPropertyChanged("ControlMode");
            }

            // The module is resolved before offset and invert, so the switch points at its module
            // before its other members are refreshed.
            updateSwitchModule(_homeSwitch, McAxisParameter.mcHomeSwitchModuleType, McAxisParameter.mcHomeSwitchModuleIndex);
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchOffset);
            // The offset is compared after truncating to Int32, so a stored 3.9 is treated as 3.
            if (params_double.ErrorId == KsError.errNoError && (Int32)params_double.Value != HomeSwitch.Offset)
            {
               HomeSwitch.SetOffset((Int32)params_double.Value);
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchInvert);
            // Parsed as (Value == 1) != Invert because == and != group left to right; only an
            // exact 1 means inverted.
            if (params_double.ErrorId == KsError.errNoError && params_double.Value == 1 != HomeSwitch.Invert)
            {
                HomeSwitch.SetInvert(params_double.Value == 1);
            }

            // The positive limit switch is refreshed with the same three steps as the home switch.
            updateSwitchModule(_positiveLimit, McAxisParameter.mcPositiveLimitSwitchModuleType, McAxisParameter.mcPositiveLimitSwitchModuleIndex);
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchOffset);
            if (params_double.ErrorId == KsError.errNoError && (Int32)params_double.Value != PositiveLimit.Offset)
            {
                PositiveLimit.SetOffset((Int32)params_double.Value);
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchInvert);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value == 1 != PositiveLimit.Invert)
            {
                PositiveLimit.SetInvert(params_double.Value == 1);
            }

            // The negative limit switch repeats the same three steps with its own parameters.
            updateSwitchModule(_negativeLimit, McAxisParameter.mcNegativeLimitSwitchModuleType, McAxisParameter.mcNegativeLimitSwitchModuleIndex);
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchOffset);
            if (params_double.ErrorId == KsError.errNoError && (Int32)params_double.Value != NegativeLimit.Offset)
            {
                NegativeLimit.SetOffset((Int32)params_double.Value);
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchInvert);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value == 1 != NegativeLimit.Invert)
            {
                NegativeLimit.SetInvert(params_double.Value == 1);
            }

            // Soft limits are read from the mcSoftwareLimit parameters and cached without going
            // through their setters, so nothing is written back.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSoftwareLimitPositive);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _positiveSoftLimit)
            {
                _positiveSoftLimit = params_double.Value;
                OnPropertyChanged("PositiveSoftLimit");
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSoftwareLimitNegative);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _negativeSoftLimit)
            {
                _negativeSoftLimit = params_double.Value;
                OnPropertyChanged("NegativeSoftLimit");
            }

            // Switch enable flags are applied through SetEnable on the switch objects rather than
            // their properties.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnablePositiveLimitSwitch);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != PositiveLimit.Enable)
            {
                PositiveLimit.SetEnable(params_double.Value == 1);
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnableNegativeLimitSwitch);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != NegativeLimit.Enable)
            {
                NegativeLimit.SetEnable(params_double.Value == 1);
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnableSoftwareLimitPositive);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _enablePositiveSoftLimit)
            {
                _enablePositiveSoftLimit = (params_double.Value == 1);
                OnPropertyChanged("EnablePositiveSoftLimit");
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnableSoftwareLimitNegative);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _enableNegativeSoftLimit)
            {
                _enableNegativeSoftLimit = (params_double.Value == 1);
                OnPropertyChanged("EnableNegativeSoftLimit");
            }
            // The following-error flag is read into _enablePositionLagMonitoring, the cache behind
            // EnablePositionLagMonitoring.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnableFollowingErrorMonitoring);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _enablePositionLagMonitoring)
            {
                _enablePositionLagMonitoring = (params_double.Value == 1);
                OnPropertyChanged("EnablePositionLagMonitoring");
            }

            // Unit members are assigned on the cached _unit; because _updating is set,
            // _unit_SendProperty returns without writing them back.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitNumerator);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _unit.Numerator)
            {
                _unit.Numerator = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitDenominator);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _unit.Denominator)
            {
                _unit.Denominator = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitReverse);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _unit.Invert)
            {
                _unit.Invert = (params_double.Value == 1);
            }

            // The secondary encoder conversion follows the same rule on _secondEncoderUnit.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitNumerator);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _secondEncoderUnit.Numerator)
            {
                _secondEncoderUnit.Numerator = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitDenominator);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _secondEncoderUnit.Denominator)
            {
                _secondEncoderUnit.Denominator = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitReverse);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _secondEncoderUnit.Invert)
            {
                _secondEncoderUnit.Invert = (params_double.Value == 1);
            }

            // Both PosToVelRatio fields take the runtime value, so assigning that value later
            // changes nothing.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcPosToVelRatio);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _posToVelRatio)
            {
                _posToVelRatioIn = params_double.Value;
                _posToVelRatio = params_double.Value;
                OnPropertyChanged("PosToVelRatio");
            }

            // Modulo flag and value are cached directly with their own events.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcEnableModuloAxis);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _enableModulo)
            {
                _enableModulo = (params_double.Value == 1);
                OnPropertyChanged("EnableModulo");
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcModuloAxisValue);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _moduloValue)
            {
                _moduloValue = params_double.Value;
                OnPropertyChanged("ModuloValue");
            }

            // The polarity code is converted from Double to McPolarity by truncation before
            // comparing.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorquePolarityReverse);
            if (params_double.ErrorId == KsError.errNoError && (McPolarity)params_double.Value != _torqueReverse)
            {
                _torqueReverse = (McPolarity)params_double.Value;
                OnPropertyChanged("TorqueReverse");
            }
            // Only an exact 1 enables real-unit conversion in the cache.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcRealUnitConversion);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _unitConversion)
            {
                _unitConversion = (params_double.Value == 1);
                OnPropertyChanged("UnitConversion");
            }

            // Profile members are assigned directly on _motionProfile; _motionProfile_SendProperty
            // returns because _updating is set, and no MotionProfile event is raised.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcMotionProfileType);
            if (params_double.ErrorId == KsError.errNoError && (McProfileType)params_double.Value != _motionProfile.ProfileType)
            {
                _motionProfile.ProfileType = (McProfileType)params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcMinimumFollowingError);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.MinimumFollowingError)
            {
                _motionProfile.MinimumFollowingError = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcMaximumFollowingError);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.MaximumFollowingError)
            {
                _motionProfile.MaximumFollowingError = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcMaximumVelocity);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.MaximumVelocity)
            {
                _motionProfile.MaximumVelocity = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcAcceleration);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.Acceleration)
            {
                _motionProfile.Acceleration = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcDeceleration);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.Deceleration)
            {
                _motionProfile.Deceleration = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcJerk);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.Jerk)
            {
                _motionProfile.Jerk = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcJolt);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _motionProfile.Jolt)
            {
                _motionProfile.Jolt = params_double.Value;
            }

            // Setting _feedbackDelayIn first makes the FeedbackDelay setter take its cache-only
            // branch, so the event fires without another write to the runtime.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcFeedbackDelay);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _feedbackDelay)
            {
                _feedbackDelayIn = params_double.Value;
                FeedbackDelay    = params_double.Value;
            }

            // The fourteen velocity-loop values are refreshed in the same order the VelocityPid
            // setter sends them.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKP);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KP)
            {
                _velocityPid.KP = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKI);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KI)
            {
                _velocityPid.KI = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKILimitPercent);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KILimitPercent)
            {
                _velocityPid.KILimitPercent = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKD);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KD)
            {
                _velocityPid.KD = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKV);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KV)
            {
                _velocityPid.KV = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAA);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KAA)
            {
                _velocityPid.KAA = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAD);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KAD)
            {
                _velocityPid.KAD = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKJ);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.KJ)
            {
                _velocityPid.KJ = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityReducedGainsDelay);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.ReducedGainsDelay)
            {
                _velocityPid.ReducedGainsDelay = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityRgFactor);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.RgFactor)
            {
                _velocityPid.RgFactor = params_double.Value;
            }
            // Flag gains count as true only for an exact 1.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKIStoppedOnly);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _velocityPid.KIStoppedOnly)
            {
                _velocityPid.KIStoppedOnly = params_double.Value == 1;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKDUseSecondEncoder);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _velocityPid.KDUseSecondEncoder)
            {
                _velocityPid.KDUseSecondEncoder = params_double.Value == 1;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMinimumOutput);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.MinimumOutput)
            {
                _velocityPid.MinimumOutput = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMaximumOutput);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _velocityPid.MaximumOutput)
            {
                _velocityPid.MaximumOutput = params_double.Value;
            }

            // The torque-loop values mirror the velocity-loop refresh one for one.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKP);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KP)
            {
                _torquePid.KP = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKI);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KI)
            {
                _torquePid.KI = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKILimitPercent);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KILimitPercent)
            {
                _torquePid.KILimitPercent = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKD);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KD)
            {
                _torquePid.KD = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKV);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KV)
            {
                _torquePid.KV = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAA);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KAA)
            {
                _torquePid.KAA = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAD);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KAD)
            {
                _torquePid.KAD = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKJ);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.KJ)
            {
                _torquePid.KJ = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueReducedGainsDelay);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.ReducedGainsDelay)
            {
                _torquePid.ReducedGainsDelay = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueRgFactor);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.RgFactor)
            {
                _torquePid.RgFactor = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKIStoppedOnly);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _torquePid.KIStoppedOnly)
            {
                _torquePid.KIStoppedOnly = params_double.Value == 1;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKDUseSecondEncoder);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _torquePid.KDUseSecondEncoder)
            {
                _torquePid.KDUseSecondEncoder = params_double.Value == 1;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMinimumOutput);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.MinimumOutput)
            {
                _torquePid.MinimumOutput = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMaximumOutput);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _torquePid.MaximumOutput)
            {
                _torquePid.MaximumOutput = params_double.Value;
            }

            // Slave home values are cached directly with their events, matching their internal
            // setters.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSlaveHomeOffset);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _slaveHomeOffset)
            {
                _slaveHomeOffset = params_double.Value;
                OnPropertyChanged("SlaveHomeOffset");
            }
            // The Double is compared with the Int32 cache after promotion, so 3.0 equals 3 and
            // leaves the cache alone.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSlaveHomingMode);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != _slaveHomingMode)
            {
                _slaveHomingMode = (Int32)params_double.Value;
                OnPropertyChanged("SlaveHomingMode");
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcSlaveControlLimit);
            if (params_double.ErrorId == KsError.errNoError && (params_double.Value == 1) != _slaveControlLimit)
            {
                _slaveControlLimit = params_double.Value == 1;
                OnPropertyChanged("SlaveControlLimit");
            }
            // Factors are assigned through the Override getter, which returns the cached object;
            // Enable itself is not read from the runtime here.
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcVelocityFactor);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != Override.VelocityFactor)
            {
                Override.VelocityFactor = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcAccelerationFactor);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != Override.AccelerationFactor)
            {
                Override.AccelerationFactor = params_double.Value;
            }
            params_double = container.motion.GetAxisParameter(IndexAlias, McAxisParameter.mcJerkFactor);
            if (params_double.ErrorId == KsError.errNoError && params_double.Value != Override.JerkFactor)
            {
                Override.JerkFactor = params_double.Value;
            }

            // Cleared at the end so later member edits are forwarded to the runtime again.
            _updating = false;
        }

        /// <summary>
        /// Resolves a switch's module from the stored type code and index. Axes and IO modules are
        /// searched by alias in alias mode and by list position otherwise.
        /// </summary>
        private void updateSwitchModule(Switch target, McAxisParameter switchModuleType, McAxisParameter switchModuleIndex)
        {
            KsReturn<Double>  ret;
            
            // Starts from the switch's current module, so a failed read keeps that part of the old
            // configuration.
            var currentType = target.Module?.Type;
            var currentIndex = target.Module?.IndexAlias;

            ret = container.motion.GetAxisParameter(IndexAlias, switchModuleType);
            if (ret.ErrorId == KsError.errNoError)
            {
                // A stored 1 is read as IO, any other code as Axis. The send handlers
                // write 0 for a module that is not IO, and 1 for an IO module or for none.
                currentType = (ModuleType)(ret.Value == 1 ? 1 : 0);
            }
            // The stored index is truncated to Int32 before use.
            ret = container.motion.GetAxisParameter(IndexAlias, switchModuleIndex);
            if (ret.ErrorId == KsError.errNoError)
            {
                currentIndex = (Int32)ret.Value;
            }

            // A missing or -1 index clears the module, matching the -1 the send handlers store for
            // no module.
            if (currentIndex == null || currentIndex == -1)
            {
                target.SetModule(null);
                return;
            }

            // Axis branch: the index is looked up in container.Axes.
            if (currentType == ModuleType.Axis) 
            {
                // In alias mode every axis is scanned with no early exit, so the last alias match
                // wins and no match leaves the switch unchanged.
                if (container.Alias == true)
                {
                    foreach (var element in container.Axes)
                    {
                        if (element.Alias == currentIndex.Value)
                        {
                            target.SetModule(element);
                        }
                    }
                }
                else if (currentIndex.Value >= 0 && currentIndex.Value < container.Axes.Count)
                {
                    // Outside alias mode the index is range-checked; with four axes, index 4
                    // leaves the switch as it was.
                    target.SetModule(container.Axes[currentIndex.Value]);
                }
            }
            else
            {
                // IO branch: the same two lookups, run against container.IoModules.
                if (container.Alias == true)
                {
                    foreach (var element in container.IoModules)
                    {
                        if (element.Alias == currentIndex.Value)
                        {
                            target.SetModule(element);
                        }
                    }
                }
                else if (currentIndex.Value >= 0 && currentIndex.Value < container.IoModules.Count)
                {
                    target.SetModule(container.IoModules[currentIndex.Value]);
                }
            }
        }

        #endregion

        #region IPropertyChanged implementation

        /// <summary>
        /// INotifyChanged interface implementation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">The name of the property to raise the event</param>
        internal virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Send parameter not available at acraxis layer level

        /// <summary>
        /// Forwards a change to one Override member. Disabling sends factors 1, 1, 1, which leave
        /// the profile unscaled. Enabling sends the three stored factors. A factor change is sent
        /// together with the other two stored factors, but only while Enable is set.
        /// Unknown names are ignored.
        /// </summary>
        internal void _override_SendProperty(String name, Object newValue)
        {
            // UpdateConfiguration assigns override factors read from the runtime while _updating
            // is set, and this return keeps them from being sent back.
            if (_updating)
            {
                return;
            }

            // newValue is unboxed, so Enable must arrive as a boxed Boolean and the factors as
            // boxed Doubles; any other boxed type throws InvalidCastException.
            if ("Enable" == name)
            {
                if ((bool)newValue)
                    container.motion.SetAxisMotionProfileOverride(IndexAlias, _override.VelocityFactor, _override.AccelerationFactor, _override.JerkFactor);
                else
                    container.motion.SetAxisMotionProfileOverride(IndexAlias, 1, 1, 1);
            }
            else if (!_override.Enable)
                return;
            else if ("VelocityFactor" == name)
                container.motion.SetAxisMotionProfileOverride(IndexAlias, (Double)newValue, _override.AccelerationFactor, _override.JerkFactor);
            else if ("AccelerationFactor" == name)
                container.motion.SetAxisMotionProfileOverride(IndexAlias, _override.VelocityFactor, (Double)newValue, _override.JerkFactor);
            else if ("JerkFactor" == name)
                container.motion.SetAxisMotionProfileOverride(IndexAlias, _override.VelocityFactor, _override.AccelerationFactor, (Double)newValue);
        }

        /// <summary>
        /// Maps a changed torque PID member to its parameter and writes it at once. Unknown names
        /// do nothing, and a runtime error throws KsException named after this handler.
        /// </summary>
        internal void _torquePid_SendProperty(String name, Object newValue)
        {
            // Returns during UpdateConfiguration so values read from the runtime are not written
            // back.
            if (_updating)
            {
                return;
            }

            // Stays null when the name matches no case, in which case nothing is sent.
            KsCommandStatus command = null;

            switch (name)
            {
                // (Double)newValue is an unbox, so the sender must box a Double; a boxed Int32
                // would throw InvalidCastException.
                case "KP":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKP, (Double)newValue, McExecutionMode.mcImmediately);
                    if(command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KI":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKI, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KILimitPercent":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKILimitPercent, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KD":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKD, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KV":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKV, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KAA":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAA, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KAD":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKAD, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KJ":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKJ, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "ReducedGainsDelay":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueReducedGainsDelay, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "RgFactor":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueRgFactor, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Flags are sent as 1 or 0, the encoding UpdateConfiguration decodes with its
                // exact-1 test.
                case "KIStoppedOnly":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKIStoppedOnly, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KDUseSecondEncoder":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueKDUseSecondEncoder, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MinimumOutput":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMinimumOutput, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MaximumOutput":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcTorqueMaximumOutput, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the torque handler, targeting the velocity-loop parameters.
        /// </summary>
        internal void _velocityPid_SendProperty(String name, Object newValue)
        {
            // The _updating guard keeps UpdateConfiguration's refresh of _velocityPid from echoing
            // back.
            if (_updating)
            {
                return;
            }

            KsCommandStatus command = null;

            switch (name)
            {
                case "KP":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKP, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KI":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKI, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KILimitPercent":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKILimitPercent, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KD":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKD, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KV":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKV, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KAA":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAA, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KAD":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKAD, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KJ":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKJ, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "ReducedGainsDelay":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityReducedGainsDelay, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "RgFactor":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityRgFactor, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Boolean members must arrive boxed as Boolean and go out as 1 or 0.
                case "KIStoppedOnly":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKIStoppedOnly, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "KDUseSecondEncoder":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityKDUseSecondEncoder, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MinimumOutput":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMinimumOutput, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MaximumOutput":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcVelocityMaximumOutput, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
            }
        }

        /// <summary>
        /// Forwards home switch edits. Unlike the PID, unit and profile handlers it has no
        /// _updating guard; only a null switch stops it.
        /// </summary>
        internal void _homingSwitch_SendProperty(String name, Object newValue)
        {
            if(_homeSwitch == null)
            {
                return;
            }
            KsCommandStatus command = null;

            switch (name)
            {
                // Two writes: type code 0 for a non-IO module and 1 for an IO module or none, then
                // the module's IndexAlias or -1. If the first fails, the index is not written.
                case "Module":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchModuleType, ((IModule)newValue) != null && ((IModule)newValue).Type != ModuleType.IO ? 0 : 1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    if ((IModule)newValue != null)
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchModuleIndex, ((IModule)newValue).IndexAlias, McExecutionMode.mcImmediately);
                    else
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchModuleIndex, -1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Offset must arrive as a boxed Int32, since it is unboxed with that type.
                case "Offset":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchOffset, (Int32)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Invert is stored as 1 or 0, read back by UpdateConfiguration with its exact-1
                // test.
                case "Invert":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcHomeSwitchInvert, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Enable":
                    // Enable sends the whole current home configuration through SetAxisHomeSwitch
                    // rather than a single parameter, so Module must be set before Enable. No
                    // module is sent as the Module handler sends it: not an axis, index -1.
                    var result = container.motion.SetAxisHomeSwitch(IndexAlias, HomeSwitch.Module != null && HomeSwitch.Module.Type == ModuleType.Axis, (HomeSwitch.Module != null) ? HomeSwitch.Module.IndexAlias : -1, HomeSwitch.Offset, HomeSwitch.Invert);
                    if (result != KsError.errNoError)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, result);
                    break;
            }
        }

        /// <summary>
        /// Forwards negative limit switch edits one parameter per member, with only a null check
        /// ahead of the switch.
        /// </summary>
        internal void _negativeLimit_SendProperty(String name, Object newValue)
        {   
            if(_negativeLimit == null)
            {
                return;
            }

            KsCommandStatus command = null;

            switch (name)
            {
                // Module handling matches the home switch: type code first, then index or -1.
                case "Module":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchModuleType, ((IModule)newValue) != null && ((IModule)newValue).Type != ModuleType.IO ? 0 : 1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    if ((IModule)newValue != null)
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchModuleIndex, ((IModule)newValue).IndexAlias, McExecutionMode.mcImmediately);
                    else
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchModuleIndex, -1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Offset":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchOffset, (Int32)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Invert":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcNegativeLimitSwitchInvert, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Enable writes the single mcEnableNegativeLimitSwitch flag, unlike the home
                // switch, which sends its whole configuration.
                case "Enable":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnableNegativeLimitSwitch, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
            }
        }

        /// <summary>
        /// Forwards positive limit switch edits, mirroring the negative limit handler with the
        /// positive parameters.
        /// </summary>
        internal void _positiveLimit_SendProperty(String name, Object newValue)
        {
            if (_positiveLimit == null)
            {
                return;
            }

            KsCommandStatus command = null;

            switch (name)
            {
                // Type code 0 for a non-IO module, 1 for IO or none, then the index or -1.
                case "Module":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchModuleType, ((IModule)newValue) != null && ((IModule)newValue).Type != ModuleType.IO ? 0 : 1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    if ((IModule)newValue != null)
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchModuleIndex, ((IModule)newValue).IndexAlias, McExecutionMode.mcImmediately);
                    else
                        command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchModuleIndex, -1, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Offset":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchOffset, (Int32)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Invert":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcPositiveLimitSwitchInvert, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                // Enable writes the mcEnablePositiveLimitSwitch flag as 1 or 0.
                case "Enable":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcEnablePositiveLimitSwitch, ((Boolean)newValue) ? 1 : 0, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
            }
        }

        /// <summary>
        /// Writes one secondary count-per-unit parameter per edited member; names other than
        /// Numerator, Denominator and Invert are ignored.
        /// </summary>
        internal void _secondEncoderUnit_SendProperty(String name, Object newValue)
        {
            // Skipped while UpdateConfiguration loads the secondary conversion from the runtime.
            if (_updating)
            {
                return;
            }

            if (_secondEncoderUnit == null)
            {
                return;
            }

            if (name == "Numerator")
            {
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitNumerator, (Double)newValue, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            }
            else if (name == "Denominator")
            {
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitDenominator, (Double)newValue, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            }
            else if (name == "Invert")
            {
                // Invert goes out as 1 or 0 to mcSecondaryCountPerUnitReverse.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSecondaryCountPerUnitReverse, (Boolean)newValue ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            }
        }

        /// <summary>
        /// Writes one primary count-per-unit parameter per edited member; other names are ignored.
        /// </summary>
        internal void _unit_SendProperty(String name, Object newValue)
        {
            // Skipped during UpdateConfiguration, which assigns _unit members read from the
            // runtime.
            if (_updating)
            {
                return;
            }

            if(_unit == null)
            {
                return;
            }

            if(name == "Numerator")
            {
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitNumerator, (Double)newValue, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            }
            else if (name == "Denominator")
			{
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitDenominator, (Double)newValue, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
			}
            else if (name == "Invert")
			{
                // Invert must arrive boxed as Boolean and is sent as 1 or 0.
                KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcCountPerUnitReverse, (Boolean)newValue ? 1 : 0, McExecutionMode.mcImmediately);
                if (command.Error)
                    throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
			}
        }

        /// <summary>
        /// Writes one motion profile parameter per edited member, throwing KsException named after
        /// this handler on a runtime error.
        /// </summary>
        internal void _motionProfile_SendProperty(String name, Object newValue)
        {
            // Returns while UpdateConfiguration refreshes the profile members from the runtime.
            if (_updating)
            {
                return;
            }

            if (_motionProfile == null)
            {
                return;
            }
		
            KsCommandStatus command = null;

            switch (name)
            {
                // The value is unboxed as McProfileType and then converted to its Int32 code, so
                // it must arrive as that enum, not as a plain integer.
                case "ProfileType":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMotionProfileType, (Int32)(McProfileType)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MinimumFollowingError":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMinimumFollowingError, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MaximumFollowingError":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMaximumFollowingError, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "MaximumVelocity":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcMaximumVelocity, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Acceleration":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcAcceleration, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Deceleration":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcDeceleration, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Jerk":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcJerk, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
                case "Jolt":
                    command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcJolt, (Double)newValue, McExecutionMode.mcImmediately);
                    if (command.Error)
                        throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Shared guard, set true only for the duration of UpdateConfiguration and checked by the
        /// override, PID, unit and profile handlers.
        /// </summary>
        private bool _updating = false;
    }
}
