/*
 * Arms a touch probe on one axis and reports the recorded position. The probe setup lives in one
 * MC_ProbeTrigger value that Id, Software, Edge, IndexPulse, Source and BitOffset read and write
 * directly, and the whole trigger is passed to each TouchProbe and AbortTrigger call. Each
 * CommandSpecificAction call updates Done and RecordedPosition. Once the probe finishes, fails or
 * is aborted, the trigger is released with AbortTrigger before false is returned.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class TouchProbe : MotionCommand
    {
        public Axis Axis { get; private set; }

        #region Arguments
        private MC_ProbeTrigger _trigger;
        /// <summary>
        /// When idle, values outside 0 and 1 are ignored with no exception or notification, so
        /// setting 2 leaves the previous Id in place.
        /// </summary>
        public int Id { get { return _trigger.TouchProbeID; } set { if (value == _trigger.TouchProbeID) return; if (Busy) throw new ArgumentException("The Id can only be 0 or 1"); if (value < 0 || value > 1) return; _trigger.TouchProbeID = value; OnPropertyChanged("Id"); } }
        public bool Software { get { return _trigger.Software; } set { if (value == _trigger.Software) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _trigger.Software = value; OnPropertyChanged("Software"); } }
        public bool Edge { get { return _trigger.Edge; } set { if (value == _trigger.Edge) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _trigger.Edge = value; OnPropertyChanged("Edge"); } }
        public bool IndexPulse { get { return _trigger.IndexPulse; } set { if (value == _trigger.IndexPulse) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _trigger.IndexPulse = value; OnPropertyChanged("IndexPulse"); } }
        public IModule Source
        {
            get
            {
                // The index points into Axes or into IoModules depending on the Axis flag that Source
                // recorded when it was set.
                if (_trigger.Axis) return Axis.container.Axes[_trigger.Index];
                return Axis.container.IoModules[_trigger.Index];
            }
            set
            {
                // A source is identified by its IndexAlias plus whether it is an Axis, so an axis
                // and an I/O module with the same alias count as different sources.
                if (value.IndexAlias == _trigger.Index && value is Axis == _trigger.Axis) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _trigger.Index = value.IndexAlias;
                _trigger.Axis = value is Axis;
                OnPropertyChanged("Source");
            }
        }
        /// <summary>
        /// Negative offsets are rejected after the Busy check; 0 is allowed.
        /// </summary>
        public int BitOffset { get { return _trigger.Offset; } set { if (value == _trigger.Offset) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); if (value < 0) throw new ArgumentException("The bit offset cannot be negative"); _trigger.Offset = value; OnPropertyChanged("BitOffset"); } }

        private bool _windowOnly;
        /// <summary>
        /// There is no equality shortcut, so each assignment while idle notifies.
        /// </summary>
        public bool WindowOnly { get { return _windowOnly; } set { if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running"); _windowOnly = value; OnPropertyChanged("WindowOnly"); } }

        private double _firstPosition;
        /// <summary>
        /// FirstPosition and LastPosition are sent together with WindowOnly on every TouchProbe
        /// call.
        /// </summary>
        public double FirstPosition { get { return _firstPosition; } set { if (_firstPosition == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _firstPosition = value; OnPropertyChanged("FirstPosition"); } }

        private double _lastPosition;
        public double LastPosition { get { return _lastPosition; } set { if (_lastPosition == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _lastPosition = value; OnPropertyChanged("LastPosition"); } }
        #endregion

        #region Readback
        private double _recordedPosition;
        public double RecordedPosition { get { return _recordedPosition; } private set { if (_recordedPosition == value) return; _recordedPosition = value; OnPropertyChanged("RecordedPosition"); } }

        private bool _done;
        public bool Done { get { return _done; } private set { if (value != _done) { _done = value; OnPropertyChanged("Done"); } } }
        #endregion

        public TouchProbe(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        public override void ResetCommand()
        {
            Done = false;

            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            bool inProb = false;
            // The abort cancels the trigger using the same settings that armed it; the in-probe
            // flag is discarded.
            Axis.container.aPI.MC.AbortTrigger(Axis.IndexAlias, _trigger, ref done, ref inProb, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            bool done = false;
            // pos starts at 0, so RecordedPosition holds whatever the API wrote back, or 0 if it
            // wrote nothing.
            double pos = 0;
            Axis.container.aPI.MC.TouchProbe(Axis.IndexAlias, true, _trigger, WindowOnly, FirstPosition, LastPosition, ref done, ref busy, ref commandAborted, ref error, ref errorId, ref pos);
            Done = done;
            // active is copied from the command's own Busy property, not from the busy value this
            // call just returned.
            active = Busy;
            RecordedPosition = pos;

            if (commandAborted || error || done)
            {
                bool inProc = false;
                // Releasing the trigger here passes this method's own done, error and errorId
                // refs, so the caller sees the values left after AbortTrigger.
                Axis.container.aPI.MC.AbortTrigger(Axis.IndexAlias, _trigger, ref done, ref inProc, ref error, ref errorId);
                return false;
            }
            return true;
        }
    }
}
