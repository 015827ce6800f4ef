using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This interface helps other classes to only access the information, while not
  /// setting (or anything else) the original data.
  /// </summary>
  public interface IUserLogSelectionInfo : INotifyPropertyChanged, ILogSelectionMaps
  {
    /// <summary>
    /// CategoryMap and SeverityMap hold one bit per category index or severity.
    /// </summary>
    uint CategoryMap { get; }
    uint SeverityMap { get; }

    bool IsInCategoryMap(short index);
    bool IsInSeverityMap(KsLogSeverity severity);

    /// <summary>
    /// True when no category restriction applies.
    /// </summary>
    bool IsAllCategoriesSelected { get; }

    IEnumerable<short> CategoryIndexes { get; }
    IEnumerable<KsLogSeverity> Severities { get; }
  }
}
