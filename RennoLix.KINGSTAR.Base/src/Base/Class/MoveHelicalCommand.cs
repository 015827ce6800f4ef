/*
 * Keeps a helical move that has been sent to the controller. Its circular path data, Depth and
 * Pitch are set at construction, while Velocity, Acceleration, Deceleration and Jerk can still be
 * changed. Each of those setters saves its value and calls Update, which takes the subsystem's
 * tickLock and does nothing unless the status is Busy. Otherwise it sends the four profile values
 * with the current status to the motion object and replaces the status with the returned data. It
 * then removes the command from the subsystem when UpdateProperties reports that it should.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.HelicalMove(McCircMode, double[], double[], McCircPathChoice, double, double, double, double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>.
    /// </summary>
    /// <remarks>
    /// Note that a command maintains internally a reference to the underlying <see cref="Motion"/> object.
    /// This means that you must still call <see cref="Dispose"/> before disposing the <see cref="Motion"/> object.
    /// </remarks>
    /// <seealso cref="Motion.HelicalMove(McCircMode, double[], double[], McCircPathChoice, double, double, double, double, double, double, double, McCoordSystem, McBufferMode, McTransitionMode, double[])"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class MoveHelicalCommand : KsCommand, IMoveHelicalCommand
    {
        /// <summary>
        /// Update reads these profile values through their getters; only these four ever reach
        /// UpdateCommand.
        /// </summary>
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _jerk;

        /// <inheritdoc cref="IMoveHelicalCommand.CircMode"/>
        [Description("Circular interpolation mode.")]
        public McCircMode CircMode { get; private set; }
        
        /// <inheritdoc cref="IMoveHelicalCommand.PathChoice"/>
        [Description("Circular interpolation mode.")]
        public McCircPathChoice PathChoice { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.CoordSystem"/>
        [Description("Planning coordinate system.")]
        public McCoordSystem CoordSystem { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.BufferMode"/>
        [Description("Buffer mode.")]
        public McBufferMode BufferMode { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.TransitionMode"/>
        [Description("Blend mode.")]
        public McTransitionMode TransitionMode { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.TransitionParameter"/>
        [Description("Blend parameters.")]
        public double[] TransitionParameter { get; private set; }


        /// <inheritdoc cref="IMoveHelicalCommand.AuxPoint"/>
        [Description("Auxiliary point.")]
        public double[] AuxPoint { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.EndPoint"/>
        [Description("End point.")]
        public double[] EndPoint { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.Depth"/>
        [Description("Depth of radius vector.")]
        public double Depth { get; private set; }

        /// <inheritdoc cref="IMoveHelicalCommand.Pitch"/>
        [Description("Pitch of the spiral.")]
        public double Pitch { get; private set; }


        /// <inheritdoc cref="IMoveHelicalCommand.Velocity"/>
        [DisplayName("Velocity")]
        [Description("Target maximum speed.")]
        public double Velocity
        {
            get => this._velocity;
            set
            {
                // The value is written before Update so the new value is the one sent; a repeated
                // equal value is sent again, since there is no comparison.
                this._velocity = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveHelicalCommand.Acceleration"/>
        [DisplayName("Acceleration")]
        [Description("Acceleration of the move path.")]
        public double Acceleration
        {
            get => this._acceleration;
            set
            {
                this._acceleration = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveHelicalCommand.Deceleration"/>
        [DisplayName("Deceleration")]
        [Description("Deceleration of the move path.")]
        public double Deceleration
        {
            get => this._deceleration;
            set
            {
                this._deceleration = value;
                Update();
            }
        }

        /// <inheritdoc cref="IMoveHelicalCommand.Jerk"/>
        [DisplayName("Jerk")]
        [Description("Jerk of the move profile.")]
        public double Jerk
        {
            get => this._jerk;
            set
            {
                this._jerk = value;
                Update();
            }
        }


        /// <summary>
        /// The auxPoint, endPoint and transitionParameter arrays are stored as the caller's arrays,
        /// not copies. Depth and Pitch come before the profile values in the argument list but are
        /// assigned last; the order has no effect, because none of these assignments goes through a
        /// setter that calls Update.
        /// </summary>
        internal MoveHelicalCommand(BaseSubsystem subsystem,
                                    KsCommandStatus status,
                                    McCircMode circMode,
                                    double[] auxPoint,
                                    double[] endPoint,
                                    McCircPathChoice pathChoice,
                                    double depth,
                                    double pitch,
                                    double velocity,
                                    double acceleration,
                                    double deceleration,
                                    double jerk,
                                    McCoordSystem coordSystem,
                                    McBufferMode bufferMode,
                                    McTransitionMode transitionMode,
                                    double[] transitionParameter) : base(subsystem, status)
        {
            this.CircMode = circMode;
            this.PathChoice = pathChoice;
            this.AuxPoint = auxPoint;
            this.EndPoint = endPoint;
            this._velocity = velocity;
            this._acceleration = acceleration;
            this._deceleration = deceleration;
            this._jerk = jerk;
            this.CoordSystem = coordSystem;
            this.BufferMode = bufferMode;
            this.TransitionMode = transitionMode;
            this.TransitionParameter = transitionParameter;
            this.Depth = depth;
            this.Pitch = pitch;
        }

        private void Update()
        {
            // The lock keeps the Busy check, the controller call and any removal together, so
            // other code holding tickLock sees them as one step.
            lock (this._subsystem.tickLock)
            {
                // After the command stops being Busy, new profile values are kept locally but
                // never sent.
                if (!this._status.Busy)
                {
                    return;
                }

                // Depth and Pitch are not part of this call, and the first and third arguments are
                // 0, as in the circular move, so the path geometry cannot change once the move is
                // issued. The current status goes in, and the returned byte array is wrapped as
                // the next status.
                this._status = new KsCommandStatus<byte[]>(this._subsystem.motion.UpdateCommand(0, this.Velocity, 0, this.Acceleration, this.Deceleration, this.Jerk, this._status));

                var removeCommand = false;
                // removeCommand stays false unless UpdateProperties sets it; only then is the
                // command removed from the subsystem.
                this.UpdateProperties(ref removeCommand);

                if (removeCommand)
                {
                    // Removal happens while tickLock is still held, so it cannot interleave with
                    // another update under the same lock.
                    this._subsystem.RemoveCommand(this);
                }
            }
        }
    }
}
