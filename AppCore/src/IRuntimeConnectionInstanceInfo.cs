/*
 * Exposes the KingStar instance number that a runtime connection targets.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRuntimeConnectionInstanceInfo
	{
		int KingStarInstance { get; }
	}
}
