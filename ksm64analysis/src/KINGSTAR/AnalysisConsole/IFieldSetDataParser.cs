/*
 * Parses raw field-set bytes for a given key and appends the text to a StringBuilder, either as
 * CSV (general or specific layout) or for the UI, each returning a bool.
 */
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IFieldSetDataParser
  {
    bool ParseAndAppendInCsv(StringBuilder sb, byte[] fieldSetData, FieldSetKey fieldSetKey, bool isGeneralCsvFormat);
    bool ParseAndAppendForUi(StringBuilder sb, byte[] fieldSetData, FieldSetKey fieldSetKey);
  }
}
