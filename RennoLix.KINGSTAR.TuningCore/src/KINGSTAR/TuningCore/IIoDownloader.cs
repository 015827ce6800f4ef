/*
 * Downloads IO settings asynchronously using dialogue options, returns a bool task, and exposes a
 * difference flag.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoDownloader
    {
        bool IsDiff { get; }

        Task<bool> DownloadSettings(DialogueOption options);
    }
}
