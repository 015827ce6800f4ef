namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Sent when the main window closes, so background loops (category polling, auto-scroll) end.
    /// </summary>
    public class ApplicationClosingMessage { }
}
