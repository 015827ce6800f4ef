/*
 * Declares two contracts for starting, stopping and querying the KINGSTAR subsystem. The first
 * works with an instance number and an optional ideal processor. The second takes raw argument
 * strings instead.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local;

namespace KINGSTAR
{
    public interface IKingStarHelper
    {
        (ExitCode, IApi) StartKsSubsystem(int instance, int? idealProcessor = null);
        ExitCode StopKsSubsystem(int instance);
        (ExitCode result, bool? started) CheckStarted(int instance);
    }
    public interface IKingStarInvoker
    {
        ExitCode InvokeStart(params string[] args);
        ExitCode InvokeStop(params string[] args);
        (ExitCode result, bool? started) CheckStarted(params string[] args);
    }
}
