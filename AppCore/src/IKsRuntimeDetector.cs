/*
 * Two boolean checks: runtime installed, and multiple instances configured.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public interface IKsRuntimeDetector
    {
        bool IsKsRuntimeInstalled();

        bool IsMultipleInstancesConfigured();
    }
}
