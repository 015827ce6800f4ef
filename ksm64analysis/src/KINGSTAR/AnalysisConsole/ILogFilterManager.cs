using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// MustExclude and MustInclude are list conditions on message text, applied on top of the
  /// inherited selection maps.
  /// </summary>
  public interface ILogFilterManager : ILogSelectionManager, ILogSelectionInfo, ILogSelectionMaps, INotifyPropertyChanged
  {
    // Show messages that do NOT contain any of the set texts
    List<string> MustExclude { get; set; }

    // Show messages that contain all of the set texts
    List<string> MustInclude { get; set; }

    /// <summary>
    /// IsEqualTo compares and CopyDataFrom copies all filter state, including the text lists.
    /// </summary>
    bool IsEqualTo(ILogFilterManager logFilterManager);
    void CopyDataFrom(ILogFilterManager logFilterManager);
  }
}
