/*
 * Five named durations with explicit values from 500 up to 12000, in ascending order.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public enum MessageDuration
	{
		HalfSecond = 500,
		Short = 1500,
		Medium = 3000,
		Long = 8000,
		VeryLong = 12000
	}
}
