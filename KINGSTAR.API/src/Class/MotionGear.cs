/*
 * Couples one slave axis to a Master axis at a ratio of RatioNumerator over RatioDenominator.
 * Master, source and buffer mode are frozen while Busy, and the ratio, acceleration, deceleration
 * and jerk can change during a run only with ContinuousUpdate enabled. RunCommandAsync checks that
 * a Master is set. Each CommandSpecificAction call then sends GearIn with the current values and
 * mirrors InGear, and aborting disengages with GearOut.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionGear : MotionCommand
    {
        public Axis Axis { get; private set; }


        #region Arguments
        private Axis _master;
        /// <summary>
        /// The slave axis itself is refused as its own master; a null master is only caught when
        /// the command is started.
        /// </summary>
        public Axis Master { get { return _master; } set { if (_master == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); if (value == Axis) throw new ArgumentException("The master and slave axes must be different"); _master = value; OnPropertyChanged("Master"); } }

        private int _ratioNumertor = 1;
        /// <summary>
        /// Both ratio terms start at 1, giving a 1:1 pair before configuration. The numerator is a
        /// signed int while the denominator is unsigned, so any sign of the ratio comes from the
        /// numerator.
        /// </summary>
        public int RatioNumerator { get { return _ratioNumertor; } set { if (_ratioNumertor == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _ratioNumertor = value; OnPropertyChanged("RatioNumerator"); } }

        private uint _ratioDenominator = 1;
        public uint RatioDenominator { get { return _ratioDenominator; } set { if (_ratioDenominator == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _ratioDenominator = value; OnPropertyChanged("RatioDenominator"); } }

        private bool _continuousUpdate;
        /// <summary>
        /// Every assignment notifies, even with an unchanged value, but is refused while Busy. The
        /// flag gates mid-run edits of the ratio and the dynamics.
        /// </summary>
        public bool ContinuousUpdate { get { return _continuousUpdate; } set { if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _continuousUpdate = value; OnPropertyChanged("ContinuousUpdate"); } }

        private double _acceleration;
        /// <summary>
        /// Acceleration, Deceleration and Jerk follow the same rule: they can be edited while Busy
        /// only if ContinuousUpdate is true, and each is forwarded on the next GearIn call.
        /// </summary>
        public double Acceleration { get { return _acceleration; } set { if (_acceleration == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _acceleration = value; OnPropertyChanged("Acceleration"); } }

        private double _deceleration;
        public double Deceleration { get { return _deceleration; } set { if (_deceleration == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _deceleration = value; OnPropertyChanged("Deceleration"); } }

        private double _jerk;
        public double Jerk { get { return _jerk; } set { if (_jerk == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _jerk = value; OnPropertyChanged("Jerk"); } }

        private MC_Source _masterValueSource;
        public MC_Source MasterValueSource { get { return _masterValueSource; } set { if (_masterValueSource == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _masterValueSource = value; OnPropertyChanged("MasterValueSource"); } }

        private MC_BufferMode _bufferMode;
        public MC_BufferMode BufferMode { get { return _bufferMode; } set { if (_bufferMode == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _bufferMode = value; OnPropertyChanged("BufferMode"); } }

        #endregion

        #region ReadBack

        private bool _inGear;
        public bool InGear { get { return _inGear; } private set { if (value != _inGear) { _inGear = value; OnPropertyChanged("InGear"); } } }
        #endregion
        public MotionGear(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        public override void ResetCommand()
        {
            // InGear is cleared before the base reset so that no engagement state carries into a
            // new run.
            InGear = false;

            base.ResetCommand();
        }

        /// <summary>
        /// This hides the base method, so only calls through a MotionGear reference get the Master
        /// check.
        /// </summary>
        public new Task RunCommandAsync()
        {
            if (Master == null)
                throw new InvalidOperationException("The Master and Table parameters are required to run this command");

            return base.RunCommandAsync();
        }


        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            bool inGear = false;
            // The in-gear value reported by GearOut is dropped; done, error and errorId go back to
            // the caller.
            Axis.container.aPI.MC.GearOut(Axis.IndexAlias, ref done, ref inGear, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            bool inGear = false;

            // Every call passes the full argument set, which is how continuous updates made
            // between calls reach the API.
            Axis.container.aPI.MC.GearIn(
                Master.IndexAlias,
                Axis.IndexAlias,
                ref queueIndex,
                ContinuousUpdate,
                RatioNumerator,
                RatioDenominator,
                MasterValueSource,
                Acceleration,
                Deceleration,
                Jerk,
                BufferMode,
                ref inGear,
                ref busy,
                ref active,
                ref commandAborted,
                ref error,
                ref errorId);

            InGear = inGear;

            // Only an abort or error returns false; an engaged gear keeps returning true.
            if (commandAborted || error) return false;
            return true;
        }
    }
}
