/*
 * Removes an axis or IO camp from the shared mutable lists and then disposes it through its
 * Disposer.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModulesRemover : IModulesRemover
    {
        private readonly IModulesInternalAccess _modulesInternalAccess;

        public ModulesRemover(IModulesInternalAccess slavesInternalAccess)
        {
            _modulesInternalAccess = slavesInternalAccess;
        }

        public void DeleteAxis(AxisCamp axis)
        {
            // The camp leaves the list before disposal, so list observers handle the removal while
            // the camp is still intact. Dispose runs even if Remove found nothing.
            _modulesInternalAccess.AxesInternal.Remove(axis);
            axis.Disposer.Dispose();
        }
        public void DeleteIO(IoCamp io)
        {
            _modulesInternalAccess.IoModulesInternal.Remove(io);
            io.Disposer.Dispose();
        }
    }
}
