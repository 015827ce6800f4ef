/*
 * Switches, observable through PropertyChanged, that let a Setting suppress its diff or
 * input-error reporting.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IDisableDiffInfo : INotifyPropertyChanged
    {
        bool DisableDiff { get; }
    }

    public interface IDisableErrorInfo : INotifyPropertyChanged
    {
        bool DisableError { get; }
    }
}
