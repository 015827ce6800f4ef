namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogSelectionContainer
  {
    LogSelection StatusLogSelection { get; }

    // This property is mainly used by DataGridFilter dialogues (which only support one filter profile at its construction).
    LogSelection TraceLogSelection { get; }

    UserLogSelection UserLogSelection { get; }


    /// <summary>
    /// Returns the bitmaps of the selection that matches the given memory type.
    /// </summary>
    ILogSelectionMaps GetLogSelectionMaps(LogMemoryType type);
  }
}
