/*
 * Exposes a read-only DisableError flag, observable through property change notification.
 */
using System.ComponentModel;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IDisableErrorInfo : INotifyPropertyChanged
	{
		bool DisableError { get; }
	}
}
