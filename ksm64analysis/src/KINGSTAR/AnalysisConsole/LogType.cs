namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum LogType
  {
    /// <summary>
    /// Standard covers both status and user memory.
    /// </summary>
    Standard,   // Status msg and User msg
    Trace,
  }
}
