/*
 * Wraps single-axis motion operations (homing, stop, halt, absolute, relative and additive moves,
 * velocity moves and jogging) as MotionCommand subclasses that each hold one Axis and a set of
 * parameters. On each poll, CommandSpecificAction passes the current parameter values and the
 * queue index to the matching function on the axis container's MC interface. That call writes its
 * status back through ref arguments. Its Boolean result tells the caller whether to keep polling:
 * true while the command is still running, false once it has finished, been aborted or reported an
 * error. Parameter setters raise change notifications and refuse changes while the base command
 * reports Busy, except kinematic values on moves with ContinuousUpdate enabled.
 * CommandSpecificAbort cancels the queued entry by index, and ResetCommand clears the command's
 * own result flags before the base reset runs.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// <para>Reset axis and execute a home command.</para>
    /// <para>This command takes Position and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionHome : MotionCommand
    {
        /// <summary>
        /// The axis this command drives, fixed at construction because the setter is private; every
        /// MC call goes through its container and identifies the axis by IndexAlias.
        /// </summary>
        public Axis Axis { get; private set; }
        /// <summary>
        /// Backing value for Position, read and sent to MC.Home on every poll rather than once at
        /// start.
        /// </summary>
        private double _Position;
        private MC_BufferMode _bufferMode;
        /// <summary>
        /// Mirrors the done flag from the most recent MC.Home call; only CommandSpecificAction and
        /// ResetCommand change it.
        /// </summary>
        private bool _done;

        public double Position
        {
            get { return _Position; }
            set
            {
                // Assigning the current value returns at once, so it neither raises
                // PropertyChanged nor throws, even while Busy.
                if (_Position == value) { return; }
                // Position is read on every poll, so a change here would affect the calls already
                // in progress; the setter refuses it while the base command is Busy.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the command is running");
                _Position = value;
                OnPropertyChanged("Position");
            }
        }

        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked for the whole run, with the same early return for an
                // unchanged value.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Raises Done only on a real change, so repeated polls that report the same state
                // send no extra notifications.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// The base command is bound to the same container whose MC interface every call below
        /// uses.
        /// </summary>
        public MotionHome(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Done is cleared before the base reset so that a reused command does not keep showing
            // the previous run's completion.
            Done = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels the queued entry at queueIndex on this axis; done, error and errorId are
            // written by the controller call and returned to the caller through the ref arguments.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            // Local flag that hides the _done field; it starts false and MC.Home fills it through
            // the ref argument before Done is updated from it.
            Boolean _done = false;

            // queueIndex and every status flag are passed by reference, so the controller's values
            // reach the caller's variables directly instead of being copied here.
            Axis.container.aPI.MC.Home(Axis.IndexAlias, ref queueIndex, Position, BufferMode, ref _done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            Done = _done;
            if (_done)
            {
                // The axis is marked homed when homing completes; nothing in this file clears
                // IsHomed, so a later reset or abort of this command leaves it true.
                Axis.IsHomed = true;
            }
            // Returning false ends polling when homing is done, aborted or in error. Example:
            // done=false, aborted=false and error=false returns true, asking for another call.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command stops the axis motion.The command can be configured
    /// to smoothly stop or abruptly abort axis motion.</para>
    /// <para>This command takes Deceleration, Jerk and Execute in parameter.
    /// Execute value will indicate if the command should be executed one time or in continuous</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionStop : MotionCommand
    {
        /// <summary>
        /// The axis this stop applies to, fixed at construction.
        /// </summary>
        public Axis Axis { get; private set; }
        /// <summary>
        /// Sent unchanged to MC.Stop on every poll; unlike the other parameters, it has no Busy
        /// check and no change notification, and it also decides whether polling may end after
        /// done.
        /// </summary>
        public Boolean Execute { get; set; }
        private double _deceleration;
        private double _jerk;
        private bool _done;

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Deceleration is locked while Busy; this command has no ContinuousUpdate option
                // that would allow changes during the run.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Jerk follows the same lock as Deceleration and is sent on every poll.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only on a real change in the reported done state.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container, the same one used for the Stop and abort
        /// calls.
        /// </summary>
        public MotionStop(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            Done = false;
            // Execute is cleared together with Done, so after a reset the next poll sends
            // Execute=false unless the caller sets it again.
            Execute = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels this command's queued entry on the axis by index and returns the
            // controller's result through the ref arguments.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            // Local done flag, filled by MC.Home's counterpart MC.Stop through its ref argument.
            Boolean _done = false;
            
            // MC.Stop takes no active argument, so the call leaves active untouched and it is
            // derived from busy just after.
            Axis.container.aPI.MC.Stop(Axis.IndexAlias, ref queueIndex, Execute, Deceleration, Jerk, ref _done, ref busy, ref commandAborted, ref error, ref errorId);
            Done = _done;
            // active follows busy because Stop reports no separate active state; for example
            // busy=true gives active=true.
            active = busy;
            // With Execute true the command keeps polling even after done; it ends only when done
            // arrives while Execute is false, or on abort or error. Example: done=true and
            // Execute=true with no error returns true, while done=true and Execute=false returns
            // false.
            if ((_done && !Execute) || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command stops the axis motion.The command can be configured
    /// to smoothly stop or abruptly abort axis motion.
    /// This command does not change the state of the AxisHomed flag,
    /// but the actual position may have changed by the halting of the axis.</para>
    /// <para>This command take Deceleration Jerk, and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionHalt : MotionCommand
    {
        /// <summary>
        /// The axis this halt applies to, fixed at construction.
        /// </summary>
        public Axis Axis { get; private set; }
        private double _deceleration;
        private double _jerk;
        private bool _done;
        /// <summary>
        /// Backing value for BufferMode, sent to MC.Halt on each poll.
        /// </summary>
        private MC_BufferMode _bufferMode;

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Deceleration cannot change while Busy; the value in place at each poll is what
                // MC.Halt receives.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Jerk follows the same Busy lock.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only when the reported done state changes.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked during the run like the other Halt parameters.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container for all later MC calls.
        /// </summary>
        public MotionHalt(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears the previous result so that Done starts false for the next run.
            Done = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels the queued halt by index; the result comes back through done, error and
            // errorId.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            // Local done flag that hides the _done field and is filled by MC.Halt.
            Boolean _done = false;
            
            // Unlike Stop, Halt takes a BufferMode and writes active itself, so active is not
            // derived from busy here.
            Axis.container.aPI.MC.Halt(Axis.IndexAlias, ref queueIndex, Deceleration, Jerk, BufferMode, ref _done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            Done = _done;
            // Polling ends once the halt is done, aborted or in error; Done keeps the final state
            // for observers after polling stops.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command moves the axis to a specified position.</para>
    /// <para>This command take ContinuousUpdate Position Velocity Acceleration
    /// Deceleration Jerk Direction and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionMoveAbsolute : MotionCommand
    {
        /// <summary>
        /// Starts as mcCurrentDirection, so a new command sends that direction until Direction is
        /// assigned.
        /// </summary>
        private MC_Direction _direction = MC_Direction.mcCurrentDirection;
        public Axis Axis { get; private set; }
        /// <summary>
        /// Target position sent to MC.MoveAbsolute on every poll.
        /// </summary>
        private double _position;
        /// <summary>
        /// When true, the kinematic setters below accept changes while Busy, and the flag itself is
        /// passed to the controller on every poll.
        /// </summary>
        private bool _continuousUpdate;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private MC_BufferMode _bufferMode;
        /// <summary>
        /// Mirrors the last done flag from MC.MoveAbsolute.
        /// </summary>
        private bool _done;

        public double Position
        {
            get { return _position; }
            set
            {
                if (_position == value) { return; }
                // The target Position stays locked while Busy even with ContinuousUpdate on; only
                // the kinematic values and Direction can change during a run.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the command is running");
                _position = value;
                OnPropertyChanged("Position");
            }
        }
        
        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set {
                // This setter has no equality check, so assigning the same value still raises
                // PropertyChanged, and any assignment while Busy throws, even an unchanged one.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) { return; }
                // Velocity may change while Busy only when ContinuousUpdate is on, and the new
                // value goes out with the next poll. Example: ContinuousUpdate=false with
                // Busy=true throws; ContinuousUpdate=true with Busy=true accepts the value.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) { return; }
                // Acceleration follows the same ContinuousUpdate rule as Velocity.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Deceleration follows the same ContinuousUpdate rule as Velocity.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Jerk follows the same ContinuousUpdate rule as Velocity.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public MC_Direction Direction
        {
            get { return _direction; }
            set
            {
                if (_direction == value) { return; }
                // Direction may also be changed during a run, but only with ContinuousUpdate
                // enabled.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _direction = value;
                OnPropertyChanged("Direction");
            }
        }

        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked while Busy whatever ContinuousUpdate is set to.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }
        
        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only when the reported done state changes.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container for the move and abort calls.
        /// </summary>
        public MotionMoveAbsolute(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears the previous completion before the base reset so that a reused move starts
            // with Done false.
            Done = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels the queued move on this axis by index and returns the controller's result
            // through the ref arguments.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            Boolean _done = false;
            
            // The ContinuousUpdate flag and all current parameter values are sent on every poll,
            // which is how changes accepted by the setters during a run reach the controller.
            Axis.container.aPI.MC.MoveAbsolute(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Position, Velocity, Acceleration, Deceleration, Jerk, Direction, BufferMode, ref _done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            Done = _done;
            // Returns false to stop polling once the target is reported reached, or on abort or
            // error; otherwise polling continues.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command moves the axis to a distance from current position.</para>
    /// <para>This command take ContinuousUpdate Distance Velocity Acceleration
    /// Deceleration Jerk and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionMoveRelative : MotionCommand
    {
        /// <summary>
        /// The axis moved by this command, fixed at construction.
        /// </summary>
        public Axis Axis { get; private set; }
        /// <summary>
        /// Distance from the current position, sent as is to MC.MoveRelative; this command has no
        /// Direction parameter.
        /// </summary>
        private double _distance;
        private bool _continuousUpdate;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private MC_BufferMode _bufferMode;
        private bool _done;
        
        /// <summary>
        /// Distance defines the move, so it is locked while Busy even when ContinuousUpdate is on.
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set
            {
                if (_distance == value) { return; }
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the command is running");
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }

        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // No equality check here: any assignment raises PropertyChanged, and any
                // assignment while Busy throws, even of the same value.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) { return; }
                // Velocity can be changed during the run only when ContinuousUpdate is enabled;
                // otherwise a change while Busy throws.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) { return; }
                // Same ContinuousUpdate rule for Acceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Same ContinuousUpdate rule for Deceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Same ContinuousUpdate rule for Jerk.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }
        
        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked during the run regardless of ContinuousUpdate.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only when the reported done state changes.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container.
        /// </summary>
        public MotionMoveRelative(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Resets Done before the base reset so that observers see a clean state for the next
            // run.
            Done = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels this relative move's queued entry by index.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            Boolean _done = false;
            
            // Every poll resends ContinuousUpdate, Distance and the current kinematic values,
            // together with the shared queue index and status flags.
            Axis.container.aPI.MC.MoveRelative(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Distance, Velocity, Acceleration, Deceleration, Jerk, BufferMode, ref _done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            Done = _done;
            // Polling stops when the move is done, aborted or in error, and Done keeps the final
            // value.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command moves the axis to a distance from target position.</para>
    /// <para>This command take ContinuousUpdate Distance Velocity Acceleration
    /// Deceleration Jerk and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionMoveAdditive : MotionCommand
    {
        /// <summary>
        /// The axis moved by this command, fixed at construction.
        /// </summary>
        public Axis Axis { get; private set; }
        /// <summary>
        /// Distance passed to MC.MoveAdditive, which the class summary describes as relative to the
        /// target position rather than the current one.
        /// </summary>
        private double _distance;
        private bool _continuousUpdate;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private MC_BufferMode _bufferMode;
        private bool _done;

        public double Distance
        {
            get { return _distance; }
            set
            {
                // Distance is locked while Busy even with ContinuousUpdate on, like the target of
                // the other moves.
                if (_distance == value) { return; }
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the command is running");
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }

        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // No equality check: setting the same value still notifies, and any assignment
                // while Busy throws.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) { return; }
                // Velocity can change during the run only with ContinuousUpdate on. Example:
                // ContinuousUpdate=true and Busy=true accepts a new value and raises
                // PropertyChanged.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) { return; }
                // Same ContinuousUpdate rule for Acceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Same ContinuousUpdate rule for Deceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Same ContinuousUpdate rule for Jerk.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked while Busy.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only when the reported done state changes.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container.
        /// </summary>
        public MotionMoveAdditive(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears the previous completion before the base reset.
            Done = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels this additive move's queued entry by index.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            Boolean _done = false;
            
            // Same call pattern as MoveRelative, but it goes to MC.MoveAdditive, with current
            // values sent on every poll.
            Axis.container.aPI.MC.MoveAdditive(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Distance, Velocity, Acceleration, Deceleration, Jerk, BufferMode, ref _done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            Done = _done;
            // Returns false to end polling when the move is done, aborted or in error.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This command executes a velocity move. When triggered, the axis will ramp
    /// up to the programmed velocity using the programmed acceleration.
    /// The axis will continue at a steady speed until the axis is
    /// stopped or another motion command preempts the axis motion.</para>
    /// <para>This command take ContinuousUpdate Velocity Acceleration
    /// Deceleration Jerk Direction and BufferMode in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionMoveVelocity : MotionCommand
    {
        /// <summary>
        /// Starts as mcCurrentDirection until Direction is assigned.
        /// </summary>
        private MC_Direction _direction = MC_Direction.mcCurrentDirection;
        public Axis Axis { get; private set; }
        private bool _continuousUpdate;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private MC_BufferMode _bufferMode;
        /// <summary>
        /// Plays the role that Done has in the other commands: once it is reported true, polling
        /// ends.
        /// </summary>
        private bool _inVelocity;

        public bool ContinuousUpdate
        {
            get { return _continuousUpdate; }
            set
            {
                // No equality check: any assignment notifies, and any assignment while Busy
                // throws.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _continuousUpdate = value;
                OnPropertyChanged("ContinuousUpdate");
            }
        }

        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) { return; }
                // Velocity may change while the axis is running only with ContinuousUpdate on; the
                // next poll sends the new value.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) { return; }
                // Same ContinuousUpdate rule for Acceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Same ContinuousUpdate rule for Deceleration.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Same ContinuousUpdate rule for Jerk.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public MC_Direction Direction
        {
            get { return _direction; }
            set
            {
                if (_direction == value) { return; }
                // Direction can also be updated during the run when ContinuousUpdate is on.
                if (!ContinuousUpdate && Busy)
                    throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
                _direction = value;
                OnPropertyChanged("Direction");
            }
        }

        public MC_BufferMode BufferMode
        {
            get { return _bufferMode; }
            set
            {
                if (_bufferMode == value) { return; }
                // BufferMode is locked while Busy whatever ContinuousUpdate is set to.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _bufferMode = value;
                OnPropertyChanged("BufferMode");
            }
        }

        public bool InVelocity
        {
            get { return _inVelocity; }
            private set
            {
                // Notifies only when the reported in-velocity state changes.
                if (value != _inVelocity)
                {
                    _inVelocity = value;
                    OnPropertyChanged("InVelocity");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container.
        /// </summary>
        public MotionMoveVelocity(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            // Clears InVelocity before the base reset; this command has no Done flag to clear.
            InVelocity = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels the queued velocity move on this axis by index.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            // Local flag that hides the _inVelocity field; MC.MoveVelocity fills it through the
            // ref argument.
            Boolean _inVelocity = false;
            
            // The current parameters are sent on each poll, so changes accepted under
            // ContinuousUpdate reach the controller only while polling continues.
            Axis.container.aPI.MC.MoveVelocity(Axis.IndexAlias, ref queueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, Direction, BufferMode, ref _inVelocity, ref busy, ref active, ref commandAborted, ref error, ref errorId);
            InVelocity = _inVelocity;
            // Polling ends as soon as the commanded velocity is reported as reached, not when
            // motion stops. Example: inVelocity=true with no abort or error returns false, and
            // this command stops polling from then on.
            if (_inVelocity || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// <para>This mode is used to jog axis forward or backward. The direction of movement is controlled by
    /// the JogForward and JogBackward inputs.</para>
    /// <para>This command take JogForward, JogBackward Velocity Acceleration
    /// Deceleration and Jerk in parameter.</para>
    /// <para>See the documentation for more details about this command.</para>
    /// </summary>
    public class MotionJog : MotionCommand
    {
        /// <summary>
        /// The axis jogged by this command, fixed at construction.
        /// </summary>
        public Axis Axis { get; private set; }
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;
        private bool _inVelocity;
        private bool _done;
        /// <summary>
        /// Forward jog input, read and sent to MC.Jog on every poll.
        /// </summary>
        private bool _jogForward;
        /// <summary>
        /// Backward jog input, read and sent to MC.Jog on every poll.
        /// </summary>
        private bool _jogBackward;

        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity == value) { return; }
                // All kinematic values are locked while Busy; this command has no ContinuousUpdate
                // option.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration == value) { return; }
                // Same Busy lock for Acceleration.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _acceleration = value;
                OnPropertyChanged("Acceleration");
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration == value) { return; }
                // Same Busy lock for Deceleration.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _deceleration = value;
                OnPropertyChanged("Deceleration");
            }
        }

        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk == value) { return; }
                // Same Busy lock for Jerk.
                if (Busy)
                    throw new InvalidOperationException("This value cannot be updated when the motion is running");
                _jerk = value;
                OnPropertyChanged("Jerk");
            }
        }

        public bool InVelocity
        {
            get { return _inVelocity; }
            private set
            {
                // Notifies only when the reported in-velocity state changes.
                if (value != _inVelocity)
                {
                    _inVelocity = value;
                    OnPropertyChanged("InVelocity");
                }
            }
        }

        public bool Done
        {
            get { return _done; }
            private set
            {
                // Notifies only when the reported done state changes.
                if (value != _done)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        public bool JogForward
        {
            get { return _jogForward; }
            set
            {
                // No Busy check here, so the direction input can be toggled while jogging and is
                // picked up by the next poll.
                if (value != _jogForward)
                {
                    _jogForward = value;
                    OnPropertyChanged("JogForward");
                }
            }
        }

        public bool JogBackward
        {
            get { return _jogBackward; }
            set
            {
                // Like JogForward, this can change at any time and is sent on each poll.
                if (value != _jogBackward)
                {
                    _jogBackward = value;
                    OnPropertyChanged("JogBackward");
                }
            }
        }

        /// <summary>
        /// Binds the base command to the axis's container.
        /// </summary>
        public MotionJog(Axis axis) : base(axis.container)
        {
            if (axis == null)
            {
                throw new ArgumentException("You need to provide a valid axis for this move");
            }
            Axis = axis;
        }

        public override void ResetCommand()
        {
            InVelocity = false;
            Done = false;
            // Both jog inputs are cleared on reset, so a reused command starts with neither
            // direction requested.
            JogForward = false;
            JogBackward = false;
            base.ResetCommand();
        }

        internal override void CommandSpecificAbort(Int32 queueIndex, ref Boolean done, ref Boolean error, ref UInt16 errorId)
        {
            // Cancels the queued jog on this axis by index.
            Axis.container.aPI.MC.AbortCommand(Axis.IndexAlias, queueIndex, ref done, ref error, ref errorId);
        }

        internal override Boolean CommandSpecificAction(ref Int32 queueIndex, ref Boolean busy, ref Boolean active, ref Boolean commandAborted, ref Boolean error, ref UInt16 errorId)
        {
            Boolean _inVelocity = false;
            Boolean _done = false;

            // Jog reports both inVelocity and done but, like Stop, takes no active argument.
            Axis.container.aPI.MC.Jog(Axis.IndexAlias, ref queueIndex, JogForward, JogBackward, Velocity, Acceleration, Deceleration, Jerk, ref _inVelocity, ref _done, ref busy, ref commandAborted, ref error, ref errorId);
            InVelocity = _inVelocity;
            Done = _done;
            // active follows busy because MC.Jog does not report it separately.
            active = busy;
            // Reaching velocity only updates InVelocity; polling ends on done, abort or error, so
            // the jog inputs keep being sent while the jog runs.
            if (_done || commandAborted || error)
            {
                return false;
            }
            return true;
        }
    }

}
