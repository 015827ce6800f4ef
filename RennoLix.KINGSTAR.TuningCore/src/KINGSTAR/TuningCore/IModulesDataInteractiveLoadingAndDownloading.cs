/*
 * Loads modules data and downloads it if started, with an auto-download flag, and returns a
 * matching result.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesDataInteractiveLoadingAndDownloading
    {
        Task<MatchingResult> LoadAndDownloadIfStarted(ModulesData modulesData, bool autoDownload);
    }
}
