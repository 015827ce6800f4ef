/*
 * Resolves AxisUiVMs from the static container and returns it typed only as object.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class AxisUiVMsFactory: IAxisUiVMsFactory
    {
        public object BuildUiVMs()
        {
            return CompositionRoot.Ioc.GetInstance<AxisUiVMs>();
        }
    }
}
