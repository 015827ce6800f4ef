/*
 * Read-only logging flag with change notification; ILogController redeclares it as settable.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogState : INotifyPropertyChanged
  {
    bool IsLoggingMsg { get; }
  }
}
