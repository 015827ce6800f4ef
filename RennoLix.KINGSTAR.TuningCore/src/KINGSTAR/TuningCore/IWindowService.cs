/*
 * Groups window helpers: a message box service, a progress window and a toast message shower.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IWindowService
    {
        IKMessageBoxService KMessageBoxService { get; }
        IProgressWindow ProgressWindow { get; }
        IToastMessageShower ToastMessageShower { get; }
    }
}
