namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure containing motion state, defines the type of profile being executed, and the direction of motion during execution
	/// </summary>
	public class McAxisMotionState
	{
		/// <summary>
		/// Gets the boolean value, true is the axis is executing a constant velocity profile
		/// </summary>
		public bool ConstantVelocity { get; internal set; }
		/// <summary>
		/// Gets the boolean value true if the axis is exeting a profile in acceleration phase
		/// </summary>
		public bool Accelerating { get; internal set; }
		/// <summary>
		/// Gets the boolean value true if the axis is exeting a profile in decceleration phase
		/// </summary>
		public bool Decelerating { get; internal set; }
		/// <summary>
		/// Gets the boolean value true if the axis is moving in the positive direction
		/// </summary>
		public bool DirectionPositive { get; internal set; }
		/// <summary>
		/// Gets the boolean value true if the axis is moving in the negative direction
		/// </summary>
		public bool DirectionNegative { get; internal set; }

	}
}
