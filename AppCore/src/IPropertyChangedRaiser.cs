/*
 * Lets other objects raise PropertyChanged on an implementer by property name.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IPropertyChangedRaiser : INotifyPropertyChanged
	{
		void RaisePropertyChanged(string propertyName);
	}
}
