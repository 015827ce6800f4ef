/*
 * Exposes whether the trace and standard message panes are expanded, whether both are shown, the
 * selected layout mode, a command to collapse or expand each pane, and a switch to the combined
 * view.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogViewManager : INotifyPropertyChanged
  {
    bool IsTraceMessagesExpanded { get; }
    bool IsStandardMessagesExpanded { get; }

    bool IsBothView { get; }

    RelayCommand CollapseExpandTrace { get; }
    RelayCommand CollapseExpandStandard { get; }

    ViewLayoutMode SelectedViewLayoutModeValue { get; }

    void SwitchToBothView();
  }
}
