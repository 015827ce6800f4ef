using RennoLix.KINGSTAR.API;
using System;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	/// <summary>
	/// Describes an helical move in an interlocked group relative to the mechanicalk zero of the group axes
	/// This motion type is defined in the PLCOpen specification
	/// </summary>
	public class MotionMoveHelicalAbsolute : MotionCommand
	{
		/// <summary>
		/// <inheritdoc cref="MotionMoveHelicalAbsolute"/>The parameter to initiate the motion
		/// </summary>
		/// <param name="group">The interlocked group associated with this command</param>
		public MotionMoveHelicalAbsolute(Group group) : base(group.container)
		{
			// The base constructor already reads group.container before this check runs.
			if (group == null)
				throw new System.ArgumentException("You need to provide a valid motion group for this move");
			// Set only once here. Every later call uses this group's axes, index and identifiers.
			Group = group;
		}

		//declaration of paramaters seen by the user
		/// <summary>
		/// End point of the translation, one for each axis of the group
		/// Example: [10, 20, 0, 0] to move to point (X=10, Y=20) in a 4 axes group
		/// Mandatory
		/// </summary>
		private double[] _endPoint;
		/// <summary>
		/// Center of the translation, one for each axis of the group
		/// Example: [10, 20, 0, 0] for a center at point at (X=10, Y=20) in a 4 axes group
		/// Mandatory
		/// </summary>
		private double[] _auxPoint;
		/// <summary>
		/// If true, update the motion engine as soon as the command is updated
		/// If false, the update is done at the end of the translation
		/// Optional
		/// </summary>
		private bool _continuousUpdate;
		/// <summary>
		/// Total depth of the helix, in millimeter
		/// Example: 2 for a helix of 2mm deep
		/// Mandatory
		/// </summary>
		private double _depth;
		/// <summary>
		/// Vertical distance between two cycles of the helix, in millimeter
		/// Example: 5 for a helix of 5mm high per cycle
		/// Mandatory
		/// </summary>
		private double _pitch;
		/// <summary>
		/// Linear speed of the head, in milllimeter per second (mm/s)
		/// Example: 2000.0 for a speed of 2000 mm/s
		/// Mandatory
		/// </summary>
		private double _velocity;
		/// <summary>
		/// Acceleration of the head between start the starting point and the maximum LinearVelocity, in millimeter per square second (mm/s²)
		/// Example: 10000.0 for an acceleration of 10000 mm/s²
		/// Mandatory
		/// </summary>
		private double _acceleration;
		/// <summary>
		/// Deceleration of the head between max speed until arriving at the end point, in millimeter per square second (mm/s²)
		/// Example: 10000.0 for a deceleration of 10000 mm/s²
		/// Mandatory
		/// </summary>
		private double _deceleration;
		/// <summary>
		/// Maximum variation of acceleration/deceleration, in millimeter per cube second (mm/s^3)
		/// Example: 25000.0 for allowing a change of acceleration of 25000 mm/s^3 maximum
		/// Mandatory
		/// </summary>
		private double _jerk;
		/// <summary>
		/// <inheritdoc cref="MC_CircMode"/>
		/// </summary>
		private MC_CircMode _circMode;
		/// <summary>
		/// <inheritdoc cref="MC_CircPathChoice"/>
		/// </summary>
		private MC_CircPathChoice _circPathChoice;
		/// <summary>
		/// Transition mode to use at the end of the motion.
		/// Optional
		/// </summary>
		private MC_TransitionMode _transitionMode;
		/// <summary>
		/// Reference coordinate system for the endPoint and auxPoint translation
		/// Value of MC_COORD_SYSTEM.ACS is the only one supported
		/// In mm
		/// Optional
		/// </summary>
		private MC_CoordSystem _coordSystem;
		/// <summary>
		/// Controller behavior when receiving a second command for the group
		/// Optional
		/// </summary>
		private MC_BufferMode _bufferMode;
		/// <summary>
		/// Indicate if the motion as succesfully finished
		/// </summary>
		private bool _done;
		//END of declaration of paramaters seen by the user

		/// <summary>
		/// <inheritdoc cref="Group"/>
		/// </summary>
		public Group Group { get; private set; }
		/// <summary>
		/// <inheritdoc cref="_endPoint"/>
		/// </summary>
		public double[] EndPoint
		{
			get { return (_endPoint); }
			set 
			{
				// Compares references only. Editing the same array in place raises no change
				// notice and is not checked again while busy.
				if (_endPoint == value)
					return;
				// The busy check comes first, so a running command rejects any new array, even one
				// of the right length.
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the command is running");
				// One value per axis of the group, in the order of Group.Axes, not in order of
				// axis identifier.
				if(value.Length!=this.Group.Axes.Count)
					throw new System.ArgumentException("You need a value for each axis");
				_endPoint = value;
				this.OnPropertyChanged("EndPoint");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_auxPoint"/>
		/// </summary>
		public double[] AuxPoint
		{
			get { return (_auxPoint); }
			set 
			{
				// Compares references only, so editing the held array in place skips all checks
				// and notices.
				if (_auxPoint == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the command is running");
				// The centre needs one value per group axis, like the end point.
				if(value.Length!=this.Group.Axes.Count)
					throw new System.ArgumentException("You need a value for each axis");
				_auxPoint = value;
				this.OnPropertyChanged("AuxPoint");
			}
		}

		/// <summary>
		/// <inheritdoc cref="_continuousUpdate"/>
		/// </summary>
		public bool ContinuousUpdate
		{
			get { return (_continuousUpdate); }
			set 
			{
				// There is no equality check, so a notice is raised on every assignment, even of
				// the same value.
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				_continuousUpdate = value;
				this.OnPropertyChanged("ContinuousUpdate");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_depth"/>
		/// </summary>
		public double Depth
		{
			get { return (_depth); }
			set 
			{
				if (_depth == value)
					return;
				// Depth follows the same rule as the dynamics: it may change during a run only if
				// ContinuousUpdate was set before start.
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_depth = value;
				this.OnPropertyChanged("Depth");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_pitch"/>
		/// </summary>
		public double Pitch
		{
			get { return (_pitch); }
			set 
			{
				if (_pitch == value)
					return;
				// Pitch also follows the ContinuousUpdate rule. Example: a depth of 10 with a
				// pitch of 5 gives two turns.
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_pitch = value;
				this.OnPropertyChanged("Pitch");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_velocity"/>
		/// </summary>
		public double Velocity
		{
			get { return (_velocity); }
			set 
			{
				if (_velocity == value)
					return;
				// While the command runs, dynamics may change only if ContinuousUpdate was set
				// before start. Otherwise they wait for the next start.
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_velocity = value;
				this.OnPropertyChanged("Velocity");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_acceleration"/>
		/// </summary>
		public double Acceleration
		{
			get { return (_acceleration); }
			set 
			{
				if (_acceleration == value)
					return;
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_acceleration = value;
				this.OnPropertyChanged("Acceleration");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_deceleration"/>
		/// </summary>
		public double Deceleration
		{
			get { return (_deceleration); }
			set 
			{
				if (_deceleration == value)
					return;
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_deceleration = value;
				this.OnPropertyChanged("Deceleration");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_jerk"/>
		/// </summary>
		public double Jerk
		{
			get { return (_jerk); }
			set 
			{
				if (_jerk == value)
					return;
				if ((!this.ContinuousUpdate) && this.Busy)
					throw new InvalidOperationException("This value cannot be updated when Continuous update is disabled");
				_jerk = value;
				this.OnPropertyChanged("Jerk");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_circMode"/>
		/// </summary>
		public MC_CircMode CircMode
		{
			get { return (_circMode); }
			set 
			{
				// The arc geometry settings are fixed for the whole run, whatever ContinuousUpdate
				// says.
				if (_circMode == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				_circMode = value;
				this.OnPropertyChanged("CircMode");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_circPathChoice"/>
		/// </summary>
		public MC_CircPathChoice CircPathChoice
		{
			get { return (_circPathChoice); }
			set 
			{
				if (_circPathChoice == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				_circPathChoice = value;
				this.OnPropertyChanged("CircPathChoice");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_transitionMode"/>
		/// </summary>
		public MC_TransitionMode TransitionMode
		{
			get { return (_transitionMode); }
			set 
			{
				if (_transitionMode == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				// Only mcNone is accepted. Any other value throws, and the field keeps its
				// previous value.
				if (value != MC_TransitionMode.mcNone)
					throw new System.ArgumentException("This mode is not implemented yet");
				_transitionMode = value;
				this.OnPropertyChanged("TransitionMode");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_coordSystem"/>
		/// </summary>
		public MC_CoordSystem CoordSystem
		{
			get { return (_coordSystem); }
			set 
			{
				if (_coordSystem == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				// Only mcAxisCoordSystem is accepted, so points are always read as axis coordinates.
				if (value != MC_CoordSystem.mcAxisCoordSystem)
					throw new System.ArgumentException("This system is not implemented yet");
				_coordSystem = value;
				this.OnPropertyChanged("CoordSystem");
			}
		}
		/// <summary>
		/// <inheritdoc cref="_bufferMode"/>
		/// </summary>
		public MC_BufferMode BufferMode
		{
			get { return (_bufferMode); }
			set 
			{
				if (_bufferMode == value)
					return;
				if (this.Busy)
					throw new InvalidOperationException("This value cannot be updated when the motion is running");
				_bufferMode = value;
				this.OnPropertyChanged("BufferMode");
			}
		}
		/// <summary>
		/// Indicate if the motion as succesfully finished
		/// </summary>
		public bool Done
		{
			get { return (_done); }
			private set 
			{
				// Raises a notice only on a real change, so polling each cycle does not flood
				// listeners.
				if (value != _done)
				{
					_done = value;
					this.OnPropertyChanged("Done");
				}
			}
		}
		//END of definition of paramaters seen by the user

		//internal functions
		/// <summary>
		/// Reset internal command status. </inheritdoc cref="MotionCommand.ResetCommand"/>
		/// </summary>
        public override void ResetCommand()
        {
            // Done is cleared before the base reset, so it never stays true for a command that is
            // about to run again.
            this.Done = false;
            base.ResetCommand();
        }

		/// <summary>
		/// Abort the command. </inheritdoc cref="MotionCommand.CommandSpecificAbort"/>
		/// </summary>
		internal override void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId)
		{
			// Aborts through the group, targeting the queue slot this command was given when it
			// was sent.
			this.Group.container.aPI.MC.GroupAbortCommand(this.Group.index, queueIndex, ref done, ref error, ref errorId);
		}

		/// <summary>
		/// Update or abort the motion. </inheritdoc cref="MotionCommand.CommandSpecificAction"/>
		/// </summary>
		internal override bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId)
		{
			bool done = false;
			// Both arrays are sized to the full group dimension and start with every slot at 0.0.
			double[] endPoint = new double[this.Group.dimention];
			double[] auxPoint = new double[this.Group.dimention];		
			// Slot i gets the user value stored at i's position in Group.idents. Example: idents
			// [0,2], dimension 3, EndPoint [10,20] gives [10,0,20].
			for (int i = 0; i < this.Group.dimention; i++)
                if (this.Group.idents.Contains(i))
				{
				    endPoint[i] = EndPoint[this.Group.idents.IndexOf(i)];
				    auxPoint[i] = AuxPoint[this.Group.idents.IndexOf(i)];
				}
			    else
				    endPoint[i] = 0.0;
			// Depth and Pitch are passed between the path choice and Velocity. Their order in this
			// call must match the engine call's signature.
			this.Group.container.aPI.MC.MoveHelicalAbsolute(this.Group.index, ref queueIndex, ContinuousUpdate, CircMode, this.Group.dimention,
				auxPoint, endPoint, CircPathChoice, Depth, Pitch, Velocity, Acceleration, Deceleration, Jerk, CoordSystem, BufferMode, TransitionMode, null,
				ref done, ref busy, ref active, ref commandAborted, ref error, ref errorId);
			// The engine's done flag is copied to Done each call, so it also goes back to false if
			// the engine reports that.
			this.Done = done;
			// false stops the polling once the move finishes, is aborted or fails. true asks to be
			// called again.
			if (done|commandAborted|error)
				return false;
			return true;
		}
		//END of internal functions
	}
}
