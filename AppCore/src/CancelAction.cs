/*
 * A two-valued enum whose members, False and True, take the values zero and one.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public enum CancelAction
	{
		False,
		True
	}
}
