/*
 * Read-only selection values: uint maps for message types and sources, and ulong values for axis,
 * cam, group, module and slave indexes.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogSelectionMaps
  {
    uint MessageTypeMap { get; }
    uint SourceMap { get; }

    ulong AxisIndexes { get; }
    ulong CamIndexes { get; }
    ulong GroupIndexes { get; }
    ulong ModuleIndexes { get; }
    ulong SlaveIndexes { get; }
  }
}
