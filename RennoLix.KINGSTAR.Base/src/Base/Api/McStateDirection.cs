namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure used to describe the motion state and the direction of motion.
	/// </summary>
	public class McStateDirection
	{
		/// <summary>
		/// Gets the <see cref="McMotionState"/> value.
		/// </summary>
		public McMotionState State { get; internal set; }
		/// <summary>
		/// Gets the <see cref="McDirection"/> value.
		/// </summary>
		public McDirection Direction { get; internal set; }

	}
}
