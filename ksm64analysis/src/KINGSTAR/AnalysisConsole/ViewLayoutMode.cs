/*
 * Which log panes are shown: standard only, trace only, or both.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum ViewLayoutMode
  {
    StandardOnly,
    TraceOnly,
    Both
  }
}
