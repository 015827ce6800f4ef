/*
 * Groups three UI services passed to the constructor as get-only properties, which can be assigned
 * only in the constructor.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class WindowService : IWindowService
    {
        public WindowService(IKMessageBoxService kMessageBoxService, IProgressWindow progressWindow,
            IToastMessageShower toastMessageShower)
        {
            KMessageBoxService = kMessageBoxService;
            ProgressWindow = progressWindow;
            ToastMessageShower = toastMessageShower;
        }

        public IKMessageBoxService KMessageBoxService { get; }
        public IProgressWindow ProgressWindow { get; }

        public IToastMessageShower ToastMessageShower { get; }
    }
}
