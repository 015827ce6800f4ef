/*
 * Contract for objects that report whether they differ, with change notification.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IDiffState : INotifyPropertyChanged
    {
        bool IsDiff { get; }
    }
}
