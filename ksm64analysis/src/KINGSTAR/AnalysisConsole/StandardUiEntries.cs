using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// This class will be accessed on UI thread only
    /// (so it is NOT thread safe)
    /// </summary>
    public class StandardUiEntries : UiEntries
    {
    }
}
