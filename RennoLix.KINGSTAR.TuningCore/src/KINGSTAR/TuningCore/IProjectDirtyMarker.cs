/*
 * Tracks whether the project is dirty: it starts change detection, lets callers set the state
 * directly, and can pause or resume marking.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectDirtyMarker : INotifyPropertyChanged
    {
        void StartDetectingProjectChange();
        bool IsDirty { get; }
        void SetDrityState(bool isDirty);
        void PauseDirtyMarking();
        void ResumeDirtyMarking();
    }
}
