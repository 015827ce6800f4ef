/*
 * Exposes a read-only DisableDiff flag, observable through property change notification.
 */
using System.ComponentModel;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IDisableDiffInfo : INotifyPropertyChanged
	{
		bool DisableDiff { get; }
	}
}
