/*
 * Couples one slave axis to a Master axis through a CamTable. Master, Table, start mode, buffer
 * mode and source are frozen while Busy, while offsets and scalings can change during a run only
 * when ContinuousUpdate is true. RunCommandAsync requires Master and Table before handing over to
 * the base. Each CommandSpecificAction call then issues CamIn with the current arguments and
 * follows it with CamInfo to refresh InSync, RepetitionCount, RowIndex and SlaveTargetPosition.
 * Aborting disengages with CamOut rather than a queue-based abort.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionCam : MotionCommand
    {
        public Axis Axis { get; private set; }

        #region Arguments
        private Axis _master;
        /// <summary>
        /// Besides the Busy guard, the slave axis itself is refused as master; a null master passes
        /// here and is caught by RunCommandAsync instead.
        /// </summary>
        public Axis Master { get { return _master; } set { if (_master == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); if (value == Axis) throw new ArgumentException("The master and slave axes must be different"); _master = value; OnPropertyChanged("Master"); } }

        private CamTable _table;
        public CamTable Table { get { return _table; } set { if (_table == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _table = value; OnPropertyChanged("Table"); } }

        private bool _continuousUpdate;
        /// <summary>
        /// Unlike the other setters this has no equality shortcut, so every assignment while idle
        /// raises a notification. Its value decides whether the offset and scaling setters accept
        /// changes while Busy.
        /// </summary>
        public bool ContinuousUpdate { get { return _continuousUpdate; } set { if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _continuousUpdate = value; OnPropertyChanged("ContinuousUpdate"); } }

        private double _masterOffset;
        /// <summary>
        /// This can change during a run only with ContinuousUpdate on, and the new value takes
        /// effect because CommandSpecificAction reads the property on every CamIn call; SlaveOffset
        /// follows the same rule.
        /// </summary>
        public double MasterOffset { get { return _masterOffset; } set { if (_masterOffset == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _masterOffset = value; OnPropertyChanged("MasterOffset"); } }

        private double _slaveOffset;
        public double SlaveOffset { get { return _slaveOffset; } set { if (_slaveOffset == value) return; if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _slaveOffset = value; OnPropertyChanged("SlaveOffset"); } }

        private double _masterScaling = 1;
        /// <summary>
        /// The positivity check runs before the Busy check, so 0 or -1.5 is rejected with
        /// ArgumentException even when idle; an unchanged value returns before either check. The
        /// default is 1.
        /// </summary>
        public double MasterScaling { get { return _masterScaling; } set { if (_masterScaling == value) return; if(value <= 0) throw new ArgumentException("This value cannot be Below or equal to 0"); if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _masterScaling = value; OnPropertyChanged("MasterScaling"); } }

        private double _slaveScaling = 1;
        public double SlaveScaling { get { return _slaveScaling; } set { if (_slaveScaling == value) return; if (value <= 0) throw new ArgumentException("This value cannot be Below or equal to 0"); if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _slaveScaling = value; OnPropertyChanged("SlaveScaling"); } }

        /// <summary>
        /// The default start mode is camAbsolute; the other enum arguments start at their type's
        /// zero value.
        /// </summary>
        private MC_CamStartMode _startMode = MC_CamStartMode.camAbsolute;
        public MC_CamStartMode StartMode { get { return _startMode; } set { if (_startMode == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _startMode = value; OnPropertyChanged("StartMode"); } }

        private double _startParameter;
        public double StartParameter { get { return _startParameter; } set { if (_startParameter == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _startParameter = value; OnPropertyChanged("StartParameter"); } }

        private MC_Source _masterValueSource;
        public MC_Source MasterValueSource { get { return _masterValueSource; } set { if (_masterValueSource == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _masterValueSource = value; OnPropertyChanged("MasterValueSource"); } }

        private MC_BufferMode _bufferMode;
        public MC_BufferMode BufferMode { get { return _bufferMode; } set { if (_bufferMode == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _bufferMode = value; OnPropertyChanged("BufferMode"); } }

        #endregion

        #region ReadBack
        private bool _inSync;
        public bool InSync { get { return _inSync; } private set { if (value != _inSync) { _inSync = value; OnPropertyChanged("InSync"); } } }
        #endregion


        private int _repetitionCount;
        /// <summary>
        /// RepetitionCount, RowIndex and SlaveTargetPosition are readbacks filled from CamInfo, not
        /// inputs; their setters are private and notify only on change.
        /// </summary>
        public int RepetitionCount { get { return _repetitionCount; } private set { if (value != _repetitionCount) { _repetitionCount = value; OnPropertyChanged("RepetitionCount"); } } }

        private int _rowIndex;
        public int RowIndex { get { return _rowIndex; } private set { if (value != _rowIndex) { _rowIndex = value; OnPropertyChanged("RowIndex"); } } }

        private double _slaveTargetPosition;
        public double SlaveTargetPosition { get { return _slaveTargetPosition; } private set { if (value != _slaveTargetPosition) { _slaveTargetPosition = value; OnPropertyChanged("SlaveTargetPosition"); } } }


        public MotionCam(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Only InSync is cleared here; the CamInfo readbacks keep their last values until the
            // next CamInfo call.
            InSync = false;

            base.ResetCommand();
        }

        /// <summary>
        /// This hides rather than overrides the base method, so the Master/Table check runs only
        /// when called through a MotionCam-typed reference.
        /// </summary>
        public new Task RunCommandAsync()
        {
            if (Master == null || Table == null)
                throw new InvalidOperationException("The Master and Table parameters are required to run this command");

            return base.RunCommandAsync();
        }


        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            bool inSync = false;
            // CamOut reports its own in-sync flag, which is discarded; the queue index is not used
            // on this path.
            Axis.container.aPI.MC.CamOut(Axis.IndexAlias, ref done, ref inSync, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            var inSync = false;
            var camOutError = false;
            // The master is passed by its IndexAlias and the table by Table.Index; the trailing
            // camOutError flag is collected but not read afterwards.
            Axis.container.aPI.MC.CamIn(
                Master.IndexAlias,
                Axis.IndexAlias,
                ref queueIndex,
                ContinuousUpdate,
                MasterOffset,
                SlaveOffset,
                MasterScaling,
                SlaveScaling,
                StartMode,
                StartParameter,
                MasterValueSource,
                Table.Index,
                BufferMode,
                ref inSync,
                ref busy, ref active,
                ref commandAborted,
                ref error, ref errorId,
                ref camOutError);

            InSync = inSync;

            bool inS = false;
            bool inE = false;
            bool eC = false;
            bool aborted = false;
            ushort errId = 0;
            // Seeding repeatC and rowInd with the current values keeps them unchanged if CamInfo
            // leaves those refs untouched, while slavePos starts at 0. CamInfo's status flags and
            // error id are discarded.
            int repeatC = RepetitionCount;
            int rowInd = RowIndex;
            double slavePos = 0;
            Axis.container.aPI.MC.CamInfo(
            Axis.IndexAlias,
            true,
                ref inS,
                ref inE,
                ref eC,
                ref errId,
                ref aborted,
                ref repeatC,
                ref rowInd,
                ref slavePos);

            RepetitionCount = repeatC;
            RowIndex = rowInd;
            SlaveTargetPosition = slavePos;


            // A cam has no done flag here, so only an abort or error yields false; an engaged cam
            // keeps returning true.
            if (commandAborted || error) return false;
            return true;
        }
    }
}
