/*
 * Resolves IoUiVMs from the static container and returns it typed only as object.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class IoUiVMsFactory : IIoUiVMsFactory
    {
        public object BuildUiVMs()
        {
            return CompositionRoot.Ioc.GetInstance<IoUiVMs>();
        }
    }
}
