/*
 * Immutable bundle of tuning settings handed to IAutoTuner.SetParameters, stored as given with no
 * range checks.
 */
namespace RennoLix.KINGSTAR.LogicLabx64LibsWrapper
{
	public class AutoTuningParameters
	{
		/// <summary>
		/// The argument order differs from the property order, and four doubles sit side by side,
		/// so a positional swap still compiles.
		/// </summary>
		public AutoTuningParameters(bool singleDirection, double tCurveDistance, bool tCurveReversed, double tCurveVelocity, double tCurveAcceleration, double tCurveDeceleration, double targetTime, double targetOvershoot)
		{
			TargetTime = targetTime;
			TargetOvershoot = targetOvershoot;
			TCurveDeceleration = tCurveDeceleration;
			TCurveAcceleration = tCurveAcceleration;
			TCurveVelocity = tCurveVelocity;
			TCurveDistance = tCurveDistance;
			TCurveReversed = tCurveReversed;
			SingleDirection = singleDirection;
		}

		public double TargetTime { get; }
		public double TargetOvershoot { get; }
		public double TCurveDeceleration { get; }
		public double TCurveAcceleration { get; }
		public double TCurveVelocity { get; }
		public double TCurveDistance { get; }
		public bool TCurveReversed { get; }
		public bool SingleDirection { get; }
	}
}
