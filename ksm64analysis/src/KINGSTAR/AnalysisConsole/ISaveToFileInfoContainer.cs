/*
 * Groups two independent save flags, one for standard logs and one for trace logs, each created
 * once with the container.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public interface ISaveToFileInfoContainer
    {
        ISaveToFileInfo StdSaveToFileInfo { get; }
        ISaveToFileInfo TraceSaveToFileInfo { get; }
    }
    public class SaveToFileInfoContainer : ISaveToFileInfoContainer
    {
        public ISaveToFileInfo StdSaveToFileInfo { get; } = new SaveToFileInfo();

        public ISaveToFileInfo TraceSaveToFileInfo { get; } = new SaveToFileInfo();
    }
}
