/*
 * Kinds of log memory, implicitly numbered 0 (Status), 1 (User) and 2 (Trace).
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum LogMemoryType
  {
    Status,
    User,
    Trace,
  }
}
