/*
 * Declares the motion command interfaces, each an IKsCommand that also raises property-change
 * notifications. Across them, mode choices such as BufferMode, Direction, coordinate system and
 * transition mode are get-only, while velocity, acceleration, deceleration and jerk have setters.
 * Scalar targets (Position, Distance) are settable doubles, whereas array-valued points are
 * get-only double arrays.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	#region MoveAbsoluteCommand		

	/// <summary>
	/// Only Position and the dynamics can be set through this interface; Direction and BufferMode
	/// cannot.
	/// </summary>
	public interface IMoveAbsoluteCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McDirection Direction { get; }
		McBufferMode BufferMode { get; }
		double Position { get; set; }
		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveAdditiveCommand		

	/// <summary>
	/// Declares the same members as IMoveRelativeCommand, so only the interface type tells the two
	/// apart.
	/// </summary>
	public interface IMoveAdditiveCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McBufferMode BufferMode { get; }
		double Distance { get; set; }
		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveCircularCommand		

	public interface IMoveCircularCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McCircMode CircMode { get; }
		McCircPathChoice PathChoice { get; }
		McCoordSystem CoordSystem { get; }
		McBufferMode BufferMode { get; }
		McTransitionMode TransitionMode { get; }
		/// <summary>
		/// TransitionParameter, AuxPoint and EndPoint are get-only, so the array references cannot
		/// be replaced through the interface.
		/// </summary>
		double[] TransitionParameter { get; }
		double[] AuxPoint { get; }
		double[] EndPoint { get; }

		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveContinuousAbsoluteCommand		

	/// <summary>
	/// Adds EndVelocity to the members of the absolute move.
	/// </summary>
	public interface IMoveContinuousAbsoluteCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McDirection Direction { get; }
		McBufferMode BufferMode { get; }
		double Position { get; set; }
		double Velocity { get; set; }
		double EndVelocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveContinuousRelativeCommand		

	/// <summary>
	/// Relative counterpart of the continuous absolute command: Distance replaces Position, and
	/// there is no Direction.
	/// </summary>
	public interface IMoveContinuousRelativeCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McBufferMode BufferMode { get; }
		double Distance { get; set; }
		double Velocity { get; set; }
		double EndVelocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveDirectCommand		

	/// <summary>
	/// Dynamics are given as ratios (VelRatio, AccRatio, DecRatio, JerkRatio) instead of the
	/// absolute values the other path commands use.
	/// </summary>
	public interface IMoveDirectCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McCoordSystem CoordSystem { get; }
		McBufferMode BufferMode { get; }
		McTransitionMode TransitionMode { get; }
		double[] TransitionParameter { get; }
		double[] Position { get; }
		double VelRatio { get; set; }
		double AccRatio { get; set; }
		double DecRatio { get; set; }
		double JerkRatio { get; set; }
		#endregion

	}

	#endregion

	#region MoveHelicalCommand		

	/// <summary>
	/// Extends the circular command's members with get-only Depth and Pitch.
	/// </summary>
	public interface IMoveHelicalCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McCircMode CircMode { get; }
		McCircPathChoice PathChoice { get; }
		McCoordSystem CoordSystem { get; }
		McBufferMode BufferMode { get; }
		McTransitionMode TransitionMode { get; }
		double[] TransitionParameter { get; }

		double[] AuxPoint { get; }
		double[] EndPoint { get; }

		double Depth { get; }
		double Pitch { get; }

		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveLinearCommand		

	/// <summary>
	/// Same shape as the direct move, but with absolute Velocity, Acceleration, Deceleration and
	/// Jerk in place of ratios.
	/// </summary>
	public interface IMoveLinearCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McCoordSystem CoordSystem { get; }
		McBufferMode BufferMode { get; }
		McTransitionMode TransitionMode { get; }
		double[] TransitionParameter { get; }
		double[] Position { get; }
		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveRelativeCommand		

	public interface IMoveRelativeCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McBufferMode BufferMode { get; }
		double Distance { get; set; }
		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region MoveVelocityCommand		

	/// <summary>
	/// Has no position or distance target, only Direction, BufferMode and the dynamics.
	/// </summary>
	public interface IMoveVelocityCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		McDirection Direction { get; }
		McBufferMode BufferMode { get; }
		double Velocity { get; set; }
		double Acceleration { get; set; }
		double Deceleration { get; set; }
		double Jerk { get; set; }
		#endregion
	}

	#endregion

	#region StopCommand		

	/// <summary>
	/// Carries only Deceleration and Jerk, both settable, and no buffer mode.
	/// </summary>
	public interface IStopCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		double Deceleration { get; set; }
		double Jerk { get; set; }

		#endregion
	}

	#endregion

	#region TestCommand		

	/// <summary>
	/// Exposes only a read-only Amplitude beyond the IKsCommand members.
	/// </summary>
	public interface ITestCommand : IKsCommand, INotifyPropertyChanged
	{
		#region Properties

		double Amplitude { get; }
		#endregion
	}

	#endregion
}
