using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This interface helps child-classes to access maps, while knowing 
  /// how default map states are represented internally.
  /// </summary>
  public interface ILogSelectionManager : ILogSelectionInfo, ILogSelectionMaps, INotifyPropertyChanged
  {
    /// <summary>
    /// Setters rebuild the bitmaps from the given values; a null-free empty sequence selects
    /// nothing.
    /// </summary>
    void SetTypeMap(IEnumerable<DbgMsgType> types);
    void SetSourceMap(IEnumerable<KsLogSource> sources);
    /// <summary>
    /// Inverse of SetSourceMap, decoding SourceMap into sources.
    /// </summary>
    IEnumerable<KsLogSource> GetSources();
    /// <summary>
    /// With allIndexes true the list is ignored and every index passes.
    /// </summary>
    void SetAxisIndexes(bool allIndexes, List<short> indexes);
    void SetCamIndexes(bool allIndexes, List<short> indexes);
    void SetGroupIndexes(bool allIndexes, List<short> indexes);
    void SetModuleIndexes(bool allIndexes, List<short> indexes);
    void SetSlaveIndexes(bool allIndexes, List<short> indexes);
  }
}
