/*
 * Enumerates two binding directions, OneWay and TwoWay, with no other members.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public enum BindingMethod
	{
		OneWay,
		TwoWay
	}
}
