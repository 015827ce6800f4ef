/*
 * Loads subsystem data and downloads it asynchronously, given a config state backup, and returns a
 * cancel action.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemDataInteractiveLoadingAndDownloading
    {
        Task<CancelAction> LoadAndDownload(SubsystemData data, ConfigStateBackup backup);
    }
}
