/*
 * Loads modules data into the config, or loads it and downloads it according to a download
 * behavior; both calls are asynchronous.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesDataLoader
    {
        Task LoadModulesDataToConfig(ModulesData modulesData);
        Task LoadModulesDataAndDownload(ModulesData modulesData, DownloadBehavior downloadBehavior);
    }
}
