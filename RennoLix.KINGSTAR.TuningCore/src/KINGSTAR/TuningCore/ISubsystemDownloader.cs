/*
 * Downloads the connection settings in one synchronous, parameterless call.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemDownloader
    {
        void DownloadConnectionSettings();
    }
}
