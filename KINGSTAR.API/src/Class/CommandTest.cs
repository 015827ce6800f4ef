/*
 * Runs a single test command on one axis. Amplitude is fixed while the command is Busy, and each
 * CommandSpecificAction call forwards it to the motion API and mirrors the reported done flag into
 * Done. Aborting uses the generic AbortCommand on the same axis and queue slot.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class CommandTest : MotionCommand
    {
        public Axis Axis { get; private set; }

        #region Arguments
        private double _amplitude;
        /// <summary>
        /// Changing Amplitude while Busy throws; writing the current value returns early and raises
        /// no notification.
        /// </summary>
        public double Amplitude { get { return _amplitude; } set { if (_amplitude == value) return; if (Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled"); _amplitude = value; OnPropertyChanged("Amplitude"); } }
        #endregion

        #region Readback
        private bool _done;
        public bool Done { get { return _done; } private set { if (value != _done) { _done = value; OnPropertyChanged("Done"); } } }
        #endregion

        public CommandTest(Axis axis) : base(axis.container)
        {
            if (axis == null) throw new ArgumentException("You need to provide a valid axis for this move");

            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Done is cleared before the base reset so that a rerun does not show the previous
            // run's completion.
            Done = false;

            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            bool done = false;
            Axis.container.aPI.MC.CommandTest(Axis.IndexAlias, ref queueIndex, Amplitude, ref done, ref busy, ref commandAborted, ref error, ref errorId);

            Done = done;

            // A finished, aborted or failed call returns false; only a call with none of those
            // flags set returns true.
            if (done || commandAborted || error) return false;
            return true;
        }
    }
}
