/*
 * Group jog and group inch commands, each a MotionCommand bound to one Group and driven through
 * Group.container.aPI.MC. Callers set the per-axis arrays and rates while the command is idle,
 * since those setters throw once Busy is true; the direction flags stay writable during motion. On
 * each CommandSpecificAction call, the per-axis arrays are spread by ident into arrays of
 * Group.dimention slots and handed to GroupJog or GroupInch. The InVelocity and Done outputs are
 * then copied into properties that raise change notifications. The action returns false once the
 * controller reports done, aborted or error, and CommandSpecificAbort forwards to
 * GroupAbortCommand with the same queue index.
 */
using System;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// This is a motion command for group jog.
    /// The axes's motion is a interpolation motion.
    /// </summary>
    public class MotionGroupJog : MotionCommand
    {
        #region Group jog command parameters

        /// <summary>
        /// Per-axis values in Group.Axes order; CommandSpecificAction maps them onto controller
        /// slots by ident.
        /// </summary>
        private double[] _vector;
        /// <summary>
        /// Direction of consecutive motions.
        /// </summary>
        public double[] Vector
        {
            get { return _vector; }
            set
            {
                // Arrays compare by reference, so assigning the same instance returns early,
                // before the Busy and length checks and without a change notification. Edits made
                // inside a stored array are not checked either.
                if (_vector == value)
                    return;

                // Replacing the array is refused while Busy is true.
                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                // One entry per axis of the group; for example, a two-axis group needs an array of
                // length 2.
                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

                _vector = value;
                OnPropertyChanged("Vector");
            }
        }

        private bool _jogForward;
        /// <summary>
        /// Starts motion in forward direction.
        /// </summary>
        public bool JogForward
        {
            get { return _jogForward; }
            set
            {
                // There is no Busy check here, so the flag may be toggled while the command runs;
                // CommandSpecificAction reads it on every call.
                if (value != _jogForward)
                {
                    _jogForward = value;
                    OnPropertyChanged("JogForward");
                }
            }
        }

        private bool _jogBackward;
        /// <summary>
        /// Starts motion in backward direction.
        /// </summary>
        public bool JogBackward
        {
            get { return _jogBackward; }
            set
            {
                // Like JogForward, this flag is writable while Busy and is read on every action
                // call.
                if (value != _jogBackward)
                {
                    _jogBackward = value;
                    OnPropertyChanged("JogBackward");
                }
            }
        }

        private double[] _velocity;
        /// <summary>
        /// Specifies the jog moving velocity.
        /// </summary>
        public double[] Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                // Validated the same way as Vector: the array is refused while Busy and must hold
                // one entry per axis.
                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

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
                // Scalar rates compare by value, so setting the current value is a no-op even
                // while Busy.
                if (_acceleration == value)
                    return;

                // Any different value is refused while the command is Busy.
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

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _jerk = value;
                OnPropertyChanged("Jerk");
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
                // Setting the current value returns before both the Busy check and the
                // supported-system check.
                if (_coordSystem == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                // Only the axis coordinate system is accepted; any other value throws.
                if (value != MC_CoordSystem.mcAxisCoordSystem)
                    throw (new ArgumentException("This system is not implemented yet"));

                _coordSystem = value;
                OnPropertyChanged("CoordSystem");
            }
        }

        #endregion

        #region Motion command settings

        private bool _inVelocity;
        /// <summary>
        /// Informs the user that motion  reaches the target velocity and enters in the velocity state.
        /// </summary>
        public bool InVelocity
        {
            get { return _inVelocity; }
            // Output only: set from the controller's inVelocity result. PropertyChanged fires only
            // when the value flips, so repeated calls with an unchanged state stay silent.
            private set
            {
                if (value != _inVelocity)
                {
                    _inVelocity = value;
                    OnPropertyChanged("InVelocity");
                }
            }
        }

        private bool _done;
        /// <summary>
        /// Informs the user that motion reaches the certain stage.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            // Set from the controller's done output on every action call, and cleared by
            // ResetCommand.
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
        /// The group this command drives; its index, dimention and idents shape every controller
        /// call.
        /// </summary>
        public Group Group { get; private set; }

        public MotionGroupJog(Group group) : base(group.container)
        {
            if (group == null)
                throw (new ArgumentException("You need to provide a valid motion group for this move"));
            Group = group;
        }

        /// <summary>
        /// Done otherwise changes only from controller output, so it is cleared here before the
        /// base reset runs.
        /// </summary>
        public override void ResetCommand()
        {
            Done = false;
            base.ResetCommand();
        }

        #region Command specific action

        /// <summary>
        /// Forwards the abort for this group and queue slot to the controller. The outcome comes
        /// back through done, error and errorId.
        /// </summary>
        internal override void CommandSpecificAbort(int queueIndex,
                                                    ref bool done,
                                                    ref bool error,
                                                    ref ushort errorId)
        {
            Group.container.aPI.MC.GroupAbortCommand(Group.index, queueIndex, ref done, ref error, ref errorId);
        }

        /// <summary>
        /// The queue index and the status flags arrive by reference, so the controller call updates
        /// the caller's copies in place.
        /// </summary>
        internal override bool CommandSpecificAction(ref int queueIndex,
                                                     ref bool busy,
                                                     ref bool active,
                                                     ref bool commandAborted,
                                                     ref bool error,
                                                     ref ushort errorId)
        {
            // Locals collect the controller outputs first; each property is then assigned once per
            // call and notifies at most once.
            bool inVelocity = false;
            bool done = false;

            // The controller array has one slot per group dimension and is indexed by ident rather
            // than by axis order. A new array starts zeroed.
            double[] vector = new double[Group.dimention];

            // Example: with dimention 3 and idents [2, 0], vector[0] = Vector[1], vector[1] = 0
            // and vector[2] = Vector[0]. IndexOf finds the axis position that carries ident i.
            for (int i = 0; i < Group.dimention; ++i)
            {
                if (Group.idents.Contains(i))
                {
                    vector[i] = Vector[Group.idents.IndexOf(i)];
                }
                else
                    vector[i] = 0;
            }

            // queueIndex, busy, commandAborted, error and errorId are passed by reference, so the
            // controller's results reach the caller directly.
            Group.container.aPI.MC.GroupJog(Group.index,
                                       ref queueIndex,
                                       JogForward,
                                       JogBackward,
                                       Group.dimention,
                                       vector,
                                       Acceleration,
                                       Deceleration,
                                       Jerk,
                                       CoordSystem,
                                       ref inVelocity,
                                       ref done,
                                       ref busy,
                                       ref commandAborted,
                                       ref error,
                                       ref errorId);

            InVelocity = inVelocity;
            Done = done;
            // Returns false once the controller reports completion, abort or error, and true
            // otherwise.
            if (done || commandAborted || error)
                return false;

            return true;
        }

        #endregion
    }

    /// <summary>
    /// This is a motion command for group inch.
    /// The axes's motion is a interpolation motion.
    /// </summary>
    public class MotionGroupInch : MotionCommand
    {

        #region Group inch command parameters

        private bool _inchForward;
        /// <summary>
        /// Starts inching in forward direction.
        /// </summary>
        public bool InchForward
        {
            get { return _inchForward; }
            set
            {
                // There is no Busy check here, so the inching direction can change while the
                // command runs; the flag is read on every action call.
                if (value != _inchForward)
                {
                    _inchForward = value;
                    OnPropertyChanged("InchForward");
                }
            }
        }

        private bool _inchBackward;
        /// <summary>
        /// Starts inching in backward direction.
        /// </summary>
        public bool InchBackward
        {
            get { return _inchBackward; }
            set
            {
                // Like InchForward, this flag is writable during motion.
                if (value != _inchBackward)
                {
                    _inchBackward = value;
                    OnPropertyChanged("InchBackward");
                }
            }
        }

        /// <summary>
        /// Per-axis distances in Group.Axes order, remapped by ident in CommandSpecificAction.
        /// </summary>
        private double[] _distance;
        /// <summary>
        /// This parameter specifies the moving distance distance of inching.
        /// </summary>
        public double[] Distance
        {
            get { return _distance; }
            set
            {
                // Reference comparison: reassigning the same array instance returns before any
                // check or notification.
                if (_distance == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                // Must hold one entry per axis of the group.
                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

                _distance = value;
                OnPropertyChanged("Distance");
            }
        }

        private double[] _velocity;
        /// <summary>
        /// Specifies the jog moving velocity.
        /// </summary>
        public double[] Velocity
        {
            get { return _velocity; }
            set
            {
                // Velocity is remapped by ident, as Distance is, before it is passed to the
                // controller.
                if (_velocity == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the command is running"));

                // Velocity must have the same length as Distance, because both are read at the
                // same axis position for each ident.
                if (value.Length != Group.Axes.Count)
                    throw (new ArgumentException("You need a value for each axis"));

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
                // Value comparison: setting the current rate is a no-op even while Busy.
                if (_acceleration == value)
                    return;

                // A different rate is refused while the command is Busy.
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

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when Continuous update is disabled"));

                _jerk = value;
                OnPropertyChanged("Jerk");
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
                // The current value returns before the Busy and supported-system checks.
                if (_coordSystem == value)
                    return;

                if (Busy)
                    throw (new InvalidOperationException("This value cannot be updated when the motion is running"));

                // Only the axis coordinate system is accepted; any other value throws.
                if (value != MC_CoordSystem.mcAxisCoordSystem)
                    throw (new ArgumentException("This system is not implemented yet"));

                _coordSystem = value;
                OnPropertyChanged("CoordSystem");
            }
        }

        #endregion

        #region Motion command settings

        private bool _inVelocity;
        /// <summary>
        /// Informs the user that motion  reaches the target velocity and enters in the velocity state.
        /// </summary>
        public bool InVelocity
        {
            get { return _inVelocity; }
            // Output only: copied from the controller's inVelocity result, and it notifies only on
            // change.
            private set
            {
                if (value != _inVelocity)
                {
                    _inVelocity = value;
                    OnPropertyChanged("InVelocity");
                }
            }
        }

        private bool _done;
        /// <summary>
        /// Informs the user that motion reaches the certain stage.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            // Updated from the controller on each action call and cleared by ResetCommand.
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

        public MotionGroupInch(Group group) : base(group.container)
        {
            if (group == null)
                throw (new ArgumentException("You need to provide a valid motion group for this move"));
            Group = group;
        }

        /// <summary>
        /// Clears Done before the base reset, since nothing else sets it false between runs except
        /// controller output.
        /// </summary>
        public override void ResetCommand()
        {
            Done = false;
            base.ResetCommand();
        }

        #region Command specific action

        /// <summary>
        /// Sends the abort for this group and queue slot; the results come back by reference.
        /// </summary>
        internal override void CommandSpecificAbort(int queueIndex,
                                                    ref bool done,
                                                    ref bool error,
                                                    ref ushort errorId)
        {
            Group.container.aPI.MC.GroupAbortCommand(Group.index, queueIndex, ref done, ref error, ref errorId);
        }

        /// <summary>
        /// The queue index and status flags are updated in place through the controller call.
        /// </summary>
        internal override bool CommandSpecificAction(ref int queueIndex,
                                                     ref bool busy,
                                                     ref bool active,
                                                     ref bool commandAborted,
                                                     ref bool error,
                                                     ref ushort errorId)
        {
            bool inVelocity = false;
            bool done = false;

            // Both arrays start zeroed, so dimensions with no ident keep zero distance and zero
            // velocity. The else branch sets only distance explicitly.
            double[] distance = new double[Group.dimention];
            double[] velocity = new double[Group.dimention];

            // Example: with dimention 2 and idents [1], distance[1] = Distance[0] and velocity[1]
            // = Velocity[0], while slot 0 stays 0 in both arrays.
            for (int i = 0; i < Group.dimention; ++i)
            {
                if (Group.idents.Contains(i))
                {
                    distance[i] = Distance[Group.idents.IndexOf(i)];
                    velocity[i] = Velocity[Group.idents.IndexOf(i)];
                }
                else
                    distance[i] = 0;
            }

            // The direction flags, remapped arrays, rates and coordinate system go in; inVelocity,
            // done and the by-reference status flags come back.
            Group.container.aPI.MC.GroupInch(Group.index,
                                       ref queueIndex,
                                       InchForward,
                                       InchBackward,
                                       Group.dimention,
                                       distance,
                                       velocity,
                                       Acceleration,
                                       Deceleration,
                                       Jerk,
                                       CoordSystem,
                                       ref inVelocity,
                                       ref done,
                                       ref busy,
                                       ref commandAborted,
                                       ref error,
                                       ref errorId);

            InVelocity = inVelocity;
            Done = done;
            // The command stops being serviced as true once the controller reports done, abort or
            // error.
            if (done || commandAborted || error)
                return false;

            return true;
        }

        #endregion
    }
}
