/*
 * Chooses between field names with values for the UI, or values alone.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum ParsingMode
  {
    NameAndValueForUi,
    ValueOnly
  }
}
