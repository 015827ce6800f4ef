/*
 * Read-only flag telling whether the log is being stopped, with change notification.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogStoppingInfo : INotifyPropertyChanged
  {
    bool IsStoppingLog { get; }
  }
}
