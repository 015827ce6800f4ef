/*
 * A single mutable flag, PushToQueueForSaving, behind an interface with a plain implementation.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public interface ISaveToFileInfo
    {
        bool PushToQueueForSaving { get; set; }
    }
    public class SaveToFileInfo : ISaveToFileInfo
    {
        public bool PushToQueueForSaving { get; set; }
    }
}
