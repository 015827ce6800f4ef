/*
 * Exposes the subsystem's I/O modules, axes and groups as read-only collections; callers can't add
 * or remove items through them, and PropertyChanged reports changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface ISubsystemDevices: INotifyPropertyChanged
    {
        ReadOnlyCollection<IIoModule> IoModules { get; }
        ReadOnlyCollection<IAxisFull> Axes
        {
            get;
        }
        ReadOnlyCollection<IGroup> Groups { get; }
    }
}
