using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The chart's top-level y-axes in their order.
    /// </summary>
    public interface IYAxesManager : INotifyPropertyChanged
    {
        IReadOnlyObservableCollection<IYAxis> YAxes { get; }
    }

    /// <summary>
    /// The y-axis zoom and pan act on; null means all of them.
    /// </summary>
    public interface IZoomPanTargetManager : INotifyPropertyChanged
    {
        IYAxis ZoomPanTarget { get; }
        bool IsInZoomPanOnAllMode { get; }
        void ChangeZoomPanTarget(IYAxis newTargetOrItsChild);
    }

    /// <summary>
    /// Logs the channels and draws the samples on the chart.
    /// </summary>
    public interface IKLogger
    {
        Task LogAndDraw(ScopeLogParams scopeLogParams);
        void SetContinueLogFlagToFalse();
    }

    /// <summary>
    /// The recorder's settings and its record switch, as the sidebar shows them.
    /// </summary>
    public interface IRecorderVM : INotifyPropertyChanged
    {
        bool HasYAxes { get; }
        bool IsRecordButtonEnabled { get; }
        bool IsExportDataEnabled { get; }
        bool IsEditingChannelsAllowed { get; }
        bool IsRecordModeSelected { get; set; }
        bool IsTriggerModeChecked { get; set; }
        bool IsRepeatTriggerChecked { get; set; }
        bool IsRisingTriggerSelected { get; set; }
        string XAxisSecondsInput { get; set; }
        string TriggerValueInput { get; set; }
        IEnumerable<BindingItem> AvailabeTriggerChannels { get; }
        BindingItem? SelectedTriggerChannel { get; set; }
        bool IsTriggerLineVisible { get; }
    }

    /// <summary>
    /// Where the runtime's log memory is read from.
    /// </summary>
    public interface ILogMemoryOwner
    {
        System.IO.Stream OpenLogMemory();
    }
}
