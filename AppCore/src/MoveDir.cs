/*
 * Two move directions, Up and Down, with the values zero and one.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public enum MoveDir { Up, Down }
}
