/*
 * Holds UI log entries in an observable collection, with a collection view and a visible subset
 * over them, a settable refresh request flag, and change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IUiEntries : INotifyPropertyChanged
  {
    ObservableCollection<LogEntry> Entries { get; }
    
    IEnumerable<LogEntry> VisibleEntries { get; }
    ICollectionView EntriesView { get; }

    bool IsRefreshRequested { get; set; }
  }
}
