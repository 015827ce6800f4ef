/*
 * Settable logging and saving flags plus whether their buttons are enabled, for one log.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogController : ILogState, INotifyPropertyChanged, ILogStoppingInfo
  {
    /// <summary>
    /// Redeclared with new to add a setter to ILogState's read-only flag.
    /// </summary>
    new bool IsLoggingMsg { get; set; }
    bool IsSavingMsg { get; set; }

    bool IsLogMsgBtnEnabled { get; }
    bool IsSaveMsgBtnEnabled { get; }
  }
}
