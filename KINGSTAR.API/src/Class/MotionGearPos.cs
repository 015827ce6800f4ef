/*
 * Wraps one gear-in-position coupling as a polled motion command. Callers set Master, the ratio,
 * the sync positions and the dynamics while idle, then start it through RunCommandAsync, which
 * refuses a null Master before handing over to the base command. On each poll
 * CommandSpecificAction sends every argument to GearInPos and copies the StartSync and InSync
 * results into notifying properties. Its return value decides whether polling goes on. Abort
 * decouples with GearOut, and ResetCommand clears InSync before the base reset.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Gears this axis to Master so that both reach their sync positions together, through
    /// GearInPos; all arguments are fixed while Busy.
    /// </summary>
    public class MotionGearPos : MotionCommand
    {
        /// <summary>
        /// The slave axis, fixed by the constructor. Its IndexAlias is the slave argument to
        /// GearInPos and the only axis argument to GearOut.
        /// </summary>
        public Axis Axis { get; private set; }


        #region Arguments
        private Axis _master;
        /// <summary>
        /// Checks run in order: equality, then Busy, then self-coupling. Assigning the current
        /// master while Busy returns early without throwing. Assigning Axis itself throws even when
        /// idle, while null is accepted here.
        /// </summary>
        public Axis Master { get { return _master; } set { if (_master == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); if (value == Axis) throw new ArgumentException("The master and slave axes must be different"); _master = value; OnPropertyChanged("Master"); } }

        /// <summary>
        /// With the denominator also defaulting to 1, an untouched command gears at 1:1.
        /// </summary>
        private int _ratioNumertor = 1;
        /// <summary>
        /// Every argument here is locked while Busy regardless of any continuous-update setting.
        /// </summary>
        public int RatioNumerator { get { return _ratioNumertor; } set { if (_ratioNumertor == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _ratioNumertor = value; OnPropertyChanged("RatioNumerator"); } }

        private uint _ratioDenominator = 1;
        /// <summary>
        /// Unsigned, so a negative ratio can only come from a negative RatioNumerator.
        /// </summary>
        public uint RatioDenominator { get { return _ratioDenominator; } set { if (_ratioDenominator == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _ratioDenominator = value; OnPropertyChanged("RatioDenominator"); } }



        private double _masterSyncPosition;
        /// <summary>
        /// Both sync positions are resent on every poll, but because they are locked while Busy the
        /// controller sees the same pair for the whole run.
        /// </summary>
        public double MasterSyncPosition { get { return _masterSyncPosition; } set { if (_masterSyncPosition == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _masterSyncPosition = value; OnPropertyChanged("MasterSyncPosition"); } }

        private double _slaveSyncPosition;
        public double SlaveSyncPosition { get { return _slaveSyncPosition; } set { if (_slaveSyncPosition == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _slaveSyncPosition = value; OnPropertyChanged("SlaveSyncPosition"); } }

        private MC_SyncMode _syncMode;
        /// <summary>
        /// Passed straight to GearInPos with no local interpretation.
        /// </summary>
        public MC_SyncMode SyncMode { get { return _syncMode; } set { if (_syncMode == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _syncMode = value; OnPropertyChanged("SyncMode"); } }

        private double _masterStartDistance;
        /// <summary>
        /// Read on every poll along with the rest and, like them, frozen once Busy.
        /// </summary>
        public double MasterStartDistance { get { return _masterStartDistance; } set { if (_masterStartDistance == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _masterStartDistance = value; OnPropertyChanged("MasterStartDistance"); } }

        private double _velocity;
        /// <summary>
        /// Velocity, Acceleration, Deceleration and Jerk follow MasterStartDistance in the
        /// GearInPos argument list, so their relative order there must match the controller call.
        /// </summary>
        public double Velocity { get { return _velocity; } set { if (_velocity == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _velocity = value; OnPropertyChanged("Velocity"); } }

        private double _acceleration;
        public double Acceleration { get { return _acceleration; } set { if (_acceleration == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _acceleration = value; OnPropertyChanged("Acceleration"); } }

        private double _deceleration;
        public double Deceleration { get { return _deceleration; } set { if (_deceleration == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _deceleration = value; OnPropertyChanged("Deceleration"); } }

        private double _jerk;
        public double Jerk { get { return _jerk; } set { if (_jerk == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _jerk = value; OnPropertyChanged("Jerk"); } }

        private MC_Source _masterValueSource;
        public MC_Source MasterValueSource { get { return _masterValueSource; } set { if (_masterValueSource == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _masterValueSource = value; OnPropertyChanged("MasterValueSource"); } }

        private MC_BufferMode _bufferMode;
        /// <summary>
        /// Settable only while idle; the chosen mode is forwarded unchanged on every poll.
        /// </summary>
        public MC_BufferMode BufferMode { get { return _bufferMode; } set { if (_bufferMode == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _bufferMode = value; OnPropertyChanged("BufferMode"); } }

        #endregion

        #region ReadBack
        private bool _inSync;
        /// <summary>
        /// The private setter raises PropertyChanged only on a change, so many polls reporting the
        /// same state raise one notification at most.
        /// </summary>
        public bool InSync { get { return _inSync; } private set { if (value != _inSync) { _inSync = value; OnPropertyChanged("InSync"); } } }
         
        private bool _startSync;
        /// <summary>
        /// Written only from the GearInPos result; nothing outside CommandSpecificAction changes
        /// it.
        /// </summary>
        public bool StartSync { get { return _startSync; } private set { if (value != _startSync) { _startSync = value; OnPropertyChanged("StartSync"); } } }
        #endregion



        /// <summary>
        /// axis.container is read before the null check, so a null axis throws
        /// NullReferenceException.
        /// </summary>
        public MotionGearPos(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        /// <summary>
        /// Clears only InSync; StartSync keeps its last value until the next poll overwrites it.
        /// </summary>
        public override void ResetCommand()
        {
            InSync = false;

            base.ResetCommand();
        }

        /// <summary>
        /// Hides the base method with new, so the Master check applies only through a MotionGearPos
        /// reference.
        /// </summary>
        public new Task RunCommandAsync()
        {
            // CommandSpecificAction dereferences Master.IndexAlias on every poll, so rejecting
            // null here stops the run before the first poll can fail.
            if (Master == null)
                throw new InvalidOperationException("The Master and Table parameters are required to run this command");

            return base.RunCommandAsync();
        }


        /// <summary>
        /// Decouples with GearOut, as for plain gearing.
        /// </summary>
        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            // The in-gear result of GearOut is read and discarded; only done, error and errorId
            // reach the caller.
            bool notInGear = false;
            Axis.container.aPI.MC.GearOut(Axis.IndexAlias, ref done, ref notInGear, ref error, ref errorId);
        }

        /// <summary>
        /// StartSync and InSync are reported separately; polling keeps going after sync and ends
        /// only on abort or error.
        /// </summary>
        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            // Fresh locals each poll; the property setters then filter out repeats, so only real
            // transitions notify.
            bool startSync = false;
            bool inSync = false;

            // Arguments are positional. Master comes before the slave axis, and the ref outputs
            // busy, active, commandAborted, error and errorId are written straight into the
            // caller's variables.
            Axis.container.aPI.MC.GearInPos(
                Master.IndexAlias,
                Axis.IndexAlias,
                ref queueIndex,
                RatioNumerator,
                RatioDenominator,
                MasterValueSource,
                MasterSyncPosition,
                SlaveSyncPosition,
                SyncMode,
                MasterStartDistance,
                Velocity,
                Acceleration,
                Deceleration,
                Jerk,
                BufferMode,
                ref startSync,
                ref inSync,
                ref busy,
                ref active,
                ref commandAborted,
                ref error,
                ref errorId);

            // StartSync is assigned before InSync, so a StartSync change handler still sees the
            // previous InSync value.
            StartSync = startSync;
            InSync = inSync;

            // InSync turning true still returns true. For example, a poll with inSync true,
            // commandAborted false and error false keeps the coupling running.
            if (commandAborted || error) return false;
            return true;
        }
    }
}
