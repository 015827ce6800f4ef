using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// This class will be accessed on UI thread only by grid view
    /// (However, Background thread can still access this by addition)
    /// (Background thread never removes any items also)
    /// </summary>
    public class TraceUiEntries : UiEntries
    {
    }
}
