/*
 * Makes the user log's category indexes and severities settable by redeclaring the read-only
 * members of IUserLogSelectionInfo with new.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IUserLogSelectionManager : IUserLogSelectionInfo, INotifyPropertyChanged, ILogSelectionMaps
  {
    new IEnumerable<short> CategoryIndexes { get; set; }
    new IEnumerable<KsLogSeverity> Severities { get; set; }
  }
}
