/*
 * Helical interpolation command for a group, sent through the controller's MoveHelicalRelative
 * call. Per-axis end and auxiliary points, depth, pitch, rates and mode options are set on the
 * object. ContinuousUpdate controls whether depth, pitch, velocity and the rates may be changed
 * while Busy, while the points and mode options are always locked during motion. On each
 * CommandSpecificAction call, the points are spread by ident into arrays sized by Group.dimention
 * and passed to the controller, and the done output is copied into Done. The call returns false
 * once done, aborted or error is reported, and CommandSpecificAbort forwards to GroupAbortCommand.
 */
using System;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Motion command MoveHelicalRelative, it is a helical interpolation command from relative command
    /// </summary>
    public class MotionMoveHelicalRelative : MotionCommand
    {
        #region MoveHelicalRelative parameters

        /// <summary>
        /// Per-axis end position in Group.Axes order; mapped onto controller slots by ident.
        /// </summary>
        private double[] _endPoint;
        /// <summary>
        /// This is the end position of circular path.
        /// </summary>
        public double[] EndPoint
        {
            get { return _endPoint; }
            set
            {
                // Reference comparison: the same array instance returns early, with no Busy or
                // length check and no notification.
                if (_endPoint == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                // Requires one value per axis of the group.
                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

                _endPoint = value;
                OnPropertyChanged("EndPoint");
            }
        }

        /// <summary>
        /// Per-axis auxiliary point in Group.Axes order, remapped like EndPoint.
        /// </summary>
        private double[] _auxPoint;
        /// <summary>
        /// This is the auxiliary point position of circular path.
        /// </summary>
        public double[] AuxPoint
        {
            get { return _auxPoint; }
            set
            {
                if (_auxPoint == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

                _auxPoint = value;
                OnPropertyChanged("AuxPoint");
            }
        }

        private bool _continuousUpdate;
        /// <summary>
        /// This mode provides change motion variable during axes moving.
        /// <para></para>
        /// True  means during Velocity, Acceleration, Deceleration and Jerk change, 
        ///       axis speed will be updated according to the variation.
        /// <para></para>
        /// False means it will do nothing even when these variables change. 
        /// </summary>
        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // There is no equality check, so an assignment while Busy throws even when the
                // value is unchanged, and every accepted assignment notifies. This flag gates the
                // depth, pitch, velocity and rate setters.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        private double _depth;
        /// <summary>
        /// This is signed z axis amount of linear interpolation.
        /// </summary>
        public double Depth
        {
            get { return _depth; }
            set
            {
                if (_depth == value)
                    return;

                // A change while Busy passes only when ContinuousUpdate is true. Depth and Pitch
                // follow this rule even though the ContinuousUpdate summary names only the
                // velocity and rates.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _depth = value;
                OnPropertyChanged("Depth");
            }
        }

        private double _pitch;
        /// <summary>
        /// This is the pitch of spring type circle interpolation.
        /// </summary>
        public double Pitch
        {
            get { return _pitch; }
            set
            {
                if (_pitch == value)
                    return;

                // Same ContinuousUpdate gate as Depth.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _pitch = value;
                OnPropertyChanged("Pitch");
            }
        }

        private double _velocity;
        /// <summary>
        /// This is the configured velocity of helical path.
        /// </summary>
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value)
                    return;

                // The value is stored and passed on the next CommandSpecificAction call.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        private double _acceleration;
        /// <summary>
        /// Specifies the acceleration rate of the command.
        /// </summary>
        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value)
                    return;

                // Allowed during motion only when ContinuousUpdate is true.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        private double _deceleration;
        /// <summary>
        /// Specifies the decceleration rate of the command.
        /// </summary>
        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value)
                    return;

                // Same ContinuousUpdate gate as Acceleration.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        private double _jerk;
        /// <summary>
        /// Specifies the jerk rate of this command.
        /// </summary>
        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value)
                    return;

                // Same ContinuousUpdate gate as the other rates.
                if (!ContinuousUpdate)
                    if (Busy)
                        throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        private MC_CircMode _circMode;
        /// <summary>
        /// Selects type of circular interpolation mode.
        /// </summary>
        public MC_CircMode CircMode
        {
            get { return _circMode; }
            set
            {
                if (_circMode == value)
                    return;

                // Mode options ignore ContinuousUpdate and are locked whenever Busy is true.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                _circMode = value;
                OnPropertyChanged("CircMode");
            }
        }

        private MC_CircPathChoice _circPathChoice;
        /// <summary>
        /// Selects the circular path choice.
        /// </summary>
        public MC_CircPathChoice CircPathChoice
        {
            get { return _circPathChoice; }
            set
            {
                if (_circPathChoice == value)
                    return;

                // Locked while Busy, like CircMode.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                _circPathChoice = value;
                OnPropertyChanged("CircPathChoice");
            }
        }

        private MC_TransitionMode _transitionMode;
        /// <summary>
        /// Selects transition mode.
        /// </summary>
        public MC_TransitionMode TransitionMode
        {
            get { return _transitionMode; }
            set
            {
                if (_transitionMode == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                // Only mcCornerDistance is accepted; any other mode throws even while idle.
                if (value != MC_TransitionMode.mcCornerDistance)
                    throw (new ArgumentException("This mode is not implemented yet"));

                _transitionMode = value;
                OnPropertyChanged("TransitionMode");
            }
        }

        private MC_CoordSystem _coordSystem;
        /// <summary>
        /// Specifies coordinate system of command.
        /// </summary>
        public MC_CoordSystem CoordSystem
        {
            get { return _coordSystem; }
            set
            {
                if (_coordSystem == value)
                    return;

                // Locked while Busy, and only the axis coordinate system is accepted.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                // Only the axis coordinate system is accepted; any other value throws.
                if (value != MC_CoordSystem.mcAxisCoordSystem)
                    throw (new ArgumentException("This system is not implemented yet"));

                _coordSystem = value;
                OnPropertyChanged("CoordSystem");
            }
        }

        private MC_BufferMode _bufferMode;
        /// <summary>
        /// Selects buffered mode.
        /// </summary>
        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value)
                    return;

                // Locked while Busy, whatever ContinuousUpdate says.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        #endregion

        #region Motion command settings

        private bool _done;
        /// <summary>
        /// Informs the user that motion reaches the certain stage.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            // Updated from the controller's done output on each action call and cleared by
            // ResetCommand; it notifies only on change.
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

        /// <summary>
        /// The group whose index, dimention and idents are used for every controller call.
        /// </summary>
        public Group Group { get; private set; }

        public MotionMoveHelicalRelative(Group group) : base(group.container)
        {
            if (group == null)
                throw (new ArgumentException("You need to provide a valid motion group for this move"));
            Group = group;
        }

        /// <summary>
        /// Done is cleared before the base reset because otherwise only controller output changes
        /// it.
        /// </summary>
        public override void ResetCommand()
        {
            Done = false;
            base.ResetCommand();
        }

        #region Command specific action

        /// <summary>
        /// Sends the abort for this group and queue slot; the results return by reference.
        /// </summary>
        internal override void CommandSpecificAbort(int queueIndex,
                                                    ref bool done,
                                                    ref bool error,
                                                    ref ushort errorId)
        {
            Group.container.aPI.MC.GroupAbortCommand(Group.index, queueIndex, ref done, ref error, ref errorId);
        }

        /// <summary>
        /// Status flags and the queue index travel by reference, so the controller's outputs land
        /// in the caller's variables.
        /// </summary>
        internal override bool CommandSpecificAction(ref int queueIndex,
                                                     ref bool busy,
                                                     ref bool active,
                                                     ref bool commandAborted,
                                                     ref bool error,
                                                     ref ushort errorId)
        {
            bool done = false;

            // New arrays start zeroed, so dimensions without an ident stay 0 in both endPoint and
            // auxPoint.
            double[] endPoint = new double[Group.dimention];
            double[] auxPoint = new double[Group.dimention];

            // Example: with dimention 2 and idents [1, 0], endPoint = [EndPoint[1], EndPoint[0]]
            // and auxPoint = [AuxPoint[1], AuxPoint[0]].
            for (int i = 0; i < Group.dimention; ++i)
            {
                if (Group.idents.Contains(i))
                {
                    endPoint[i] = EndPoint[Group.idents.IndexOf(i)];
                    auxPoint[i] = AuxPoint[Group.idents.IndexOf(i)];
                }
                else
                    endPoint[i] = 0;
            }

            // Note the argument order: auxPoint comes before endPoint, and Group.dimention gives
            // the slot count of both arrays.
            Group.container.aPI.MC.MoveHelicalRelative(Group.index,
                                                       ref queueIndex,
                                                       ContinuousUpdate,
                                                       CircMode,
                                                       Group.dimention,
                                                       auxPoint,
                                                       endPoint,
                                                       CircPathChoice,
                                                       Depth,
                                                       Pitch,
                                                       Velocity,
                                                       Acceleration,
                                                       Deceleration,
                                                       Jerk,
                                                       CoordSystem,
                                                       BufferMode,
                                                       TransitionMode,
                                                       null,
                                                       ref done,
                                                       ref busy,
                                                       ref active,
                                                       ref commandAborted,
                                                       ref error,
                                                       ref errorId);

            Done = done;
            // Returns false once the controller reports done, abort or error, and true otherwise.
            if (done || commandAborted || error)
                return false;

            return true;
        }

        #endregion
    }
}
