/*
 * Wraps a relative linear move of a multi-axis Group as a MotionCommand. The array parameters need
 * one entry per group axis. CommandSpecificAction spreads them into arrays of Group.dimention
 * slots using Group.idents, then calls the API's MoveLinearRelativeEx with the group index.
 * Distance, TransitionParameter, ContinuousUpdate, TransitionMode, CoordSystem and BufferMode are
 * locked while Busy. Velocity, acceleration, deceleration and jerk may change mid-run only when
 * ContinuousUpdate is on. The API's done flag is copied into Done, which ResetCommand clears.
 */
using System;
using System.Linq;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class MotionMoveLinearRelative : MotionCommand
    {
        /// <summary>
        /// Set once in the constructor. It supplies the axis count for the length checks and the
        /// index, dimention and idents used to build the API call.
        /// </summary>
        public Group Group
        {
            get;
            private set;
        }

        #region Parameters
        private double[] _distance;
        public double[] Distance
        {
            get { return _distance; }
            set
            {
                // This is a reference comparison, so a new array with equal contents still passes
                // through the checks and raises a change.
                if (_distance == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the command is running");
                // There is one entry per group axis. CommandSpecificAction looks each entry up by
                // its position in Group.idents to find its slot.
                if (value.Length != Group.Axes.Count) throw new ArgumentException("You need a value for each axis");
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }

        private bool _continuousUpdate;
        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // There is no same-value shortcut, so any assignment throws while Busy, even one
                // that assigns the current value.
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        private double _velocity;
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) return;
                // This is allowed while Busy only when ContinuousUpdate is on, and the next
                // CommandSpecificAction call sends the current value.
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        private double _acceleration;
        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        private double _deceleration;
        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        private double _jerk;
        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) return;
                if (!ContinuousUpdate && Busy) throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        private API.MC_TransitionMode _transitionMode;
        public API.MC_TransitionMode TransitionMode
        {
            get { return _transitionMode; }
            set
            {
                if (_transitionMode == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                // Only mcNone and mcCornerDistance are stored. Any other mode throws and leaves
                // the field unchanged.
                switch (value)
                {
                    case API.MC_TransitionMode.mcNone:
                    case API.MC_TransitionMode.mcCornerDistance:
                        _transitionMode = value;
                        OnPropertyChanged("TransitionMode");
                        break;
                    default:
                        throw new ArgumentException("This mode is not implemented yet");
                }
            }
        }

        private double[] _transitionParameter;
        public double[] TransitionParameter
        {
            get { return _transitionParameter; }
            set
            {
                if (_transitionParameter == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the command is running");
                // The length must match the axis count, though CommandSpecificAction forwards only
                // the first entry.
                if (value.Length != Group.Axes.Count) throw new ArgumentException("You need a value for each axis");
                _transitionParameter = value;
                OnPropertyChanged("TransitionParameter");
            }
        }

        private API.MC_CoordSystem _coordSystem;
        public API.MC_CoordSystem CoordSystem
        {
            get { return _coordSystem; }
            set
            {
                if (_coordSystem == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                // Only mcAxisCoordSystem is accepted. Other values throw before the field changes.
                if (value != API.MC_CoordSystem.mcAxisCoordSystem) throw new ArgumentException("This system is not implemented yet");

                _coordSystem = value;
                OnPropertyChanged("CoordSystem");
            }
        }


        private API.MC_BufferMode _bufferMode;
        public API.MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) return;
                if (Busy) throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        private bool _done;
        /// <summary>
        /// Written only from the API's done report and by ResetCommand, and it notifies only on a
        /// real change.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            private set
            {
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }
        #endregion

        public MotionMoveLinearRelative(Group group)
            : base(group.container)
        {
            if (group == null) throw new ArgumentException("You need to provide a valid motion group for this move");

            Group = group;
        }

        public override void ResetCommand()
        {
            // Clears the last run's done flag before the base reset, so a restarted command does
            // not show a stale Done.
            Done = false;
            base.ResetCommand();
        }

        /// <summary>
        /// Issues no API call, so the ref arguments keep whatever values the caller passed in.
        /// </summary>
        internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
        {
        }

        internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
        {
            bool done = false;
            // Both arrays have one slot per group dimention and start filled with zeros.
            double[] distance = new double[Group.dimention];
            double[] transitionParamter = new double[Group.dimention];
            for (int idx = 0; idx < Group.dimention; idx++)
            {
                // Slot idx takes the Distance entry at the index where idx appears in
                // Group.idents, and slots with no matching ident get 0. Example: dimention 3 and
                // idents [2, 0] give {Distance[1], 0, Distance[0]}.
                if (Group.idents.Contains(idx))
                    distance[idx] = Distance[Group.idents.IndexOf(idx)];
                else
                    distance[idx] = 0;

                // When TransitionParameter is set, only its first entry is copied, into slot 0,
                // and the other slots keep their zero. When it is null, every slot is 0. Example:
                // {5, 7} with dimention 3 gives {5, 0, 0}.
                if (TransitionParameter != null)
                {
                    if (idx == 0)
                        transitionParamter[idx] = TransitionParameter[idx];
                }
                else
                    transitionParamter[idx] = 0;
            }

            // queueIndex is passed by ref, so the API may write back the slot used, and the
            // trailing ref arguments carry the move's status back.
            Group.container.aPI.MC.MoveLinearRelativeEx(Group.index, ref queueIndex, ContinuousUpdate, Group.dimention, distance,
                Velocity, Acceleration, Deceleration, Jerk, CoordSystem, BufferMode, TransitionMode, transitionParamter, ref done, ref busy, ref active, ref commandAborted, ref error, ref errorId);

            // Done takes the value from a local because a property cannot be passed by ref.
            Done = done;

            // Returns false once the move is done, aborted or in error, and true while none of
            // these has been reported.
            if (done || commandAborted || error) return false;
            return true;
        }
    }
}
