/*
 * Removes an axis or IO module from the internal collections and then disposes it.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class SlavesRemover : ISlavesRemover
    {
        private readonly ISlavesInternalAccess _slavesInternalAccess;

        public SlavesRemover(ISlavesInternalAccess slavesInternalAccess)
        {
            this._slavesInternalAccess = slavesInternalAccess;
        }

        public void DeleteAxis(AxisCamp axis)
        {
            // Removing first raises the change that SlaveLists mirrors by Index; the Disposer runs
            // only after that.
            this._slavesInternalAccess.AxesInternal.Remove(axis);
            axis.Disposer.Dispose();
        }

        public void DeleteIO(IoCamp io)
        {
            this._slavesInternalAccess.IoModulesInternal.Remove(io);
            io.Disposer.Dispose();
        }
    }
}
