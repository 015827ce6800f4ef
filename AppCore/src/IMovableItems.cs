/*
 * An item contract that reports its own index and whether it is the last item.
 */
using System.Collections.Concurrent;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IMovableItems
	{
		int GetIndex();
		bool IsLastItem { get; }
	}
}
