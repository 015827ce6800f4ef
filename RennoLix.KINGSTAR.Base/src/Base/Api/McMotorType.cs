namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// The kind of motor the runtime drives an axis with (GetAxisMotorType), passed through as the
	/// runtime numbers it.
	/// </summary>
	public enum McMotorType
	{
	}
}
