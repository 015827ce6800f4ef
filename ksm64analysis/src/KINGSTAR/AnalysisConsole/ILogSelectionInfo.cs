using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This interface helps other classes to only access the information, while not
  /// setting (or anything else) the original data.
  /// </summary>
  public interface ILogSelectionInfo : ILogSelectionMaps, INotifyPropertyChanged
  {
    /// <summary>
    /// These checks test one bit in MessageTypeMap or SourceMap.
    /// </summary>
    bool IsInTypeMap(DbgMsgType type);
    bool IsInSourceMap(KsLogSource source);

    /// <summary>
    /// Each index getter returns allSelected true when no index restriction applies, and the list
    /// is then not meaningful.
    /// </summary>
    IEnumerable<DbgMsgType> GetTypes();
    (bool allSelected, List<short> indexes) GetAxisIndexes();
    (bool allSelected, List<short> indexes) GetCamIndexes();
    (bool allSelected, List<short> indexes) GetGroupIndexes();
    (bool allSelected, List<short> indexes) GetModuleIndexes();
    (bool allSelected, List<short> indexes) GetSlaveIndexes();

    /// <summary>
    /// Selections are compared and copied by value so a dialogue can edit a copy and apply it only
    /// when it differs.
    /// </summary>
    bool IsEqualTo(ILogSelectionInfo logSelection);
    void CopyDataFrom(ILogSelectionInfo logSelection);
  }
}
