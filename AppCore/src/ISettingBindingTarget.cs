/*
 * A binding target that exposes a properties validator, with property change notification.
 */
using System.ComponentModel;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface ISettingBindingTarget : INotifyPropertyChanged
	{
		IPropertiesValidator Validator { get; }
	}
}
