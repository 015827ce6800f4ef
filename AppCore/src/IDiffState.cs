/*
 * Exposes a read-only IsDiff flag whose changes are observable through PropertyChanged.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IDiffState : INotifyPropertyChanged
	{
		bool IsDiff { get; }
	}
}
