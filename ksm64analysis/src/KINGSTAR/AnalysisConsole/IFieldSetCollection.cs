/*
 * Looks up a FieldSet by its FieldSetKey, with no way to add or enumerate sets.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IFieldSetCollection
  {
    FieldSet GetFieldSet(FieldSetKey key);
  }
}
