using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SciChart.Charting.HistoryManagers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// What the logger draws on: one series a channel, the x-axis of cycles, the y-axis of each
    /// channel and the zoom history.
    /// </summary>
    public interface ILoggableChart
    {
        ISuspendable Suspendable { get; }
        IEnumerable<XyDataSeriesExt> DataSeriesList { get; }
        ZoomHistoryManager ZoomHistoryManager { get; }
        IAxis XAxis { get; }
        DoubleRange XAxisDataRange { get; set; }
        bool IsWaitingForTrigger { get; set; }
        int CurrentCycle { get; set; }
        IAxis GetYAxis(Channel channel);
    }

    /// <summary>
    /// The cycles one sweep of the x-axis covers.
    /// </summary>
    public interface IXAxisInfo
    {
        DoubleRange XAxisDataRange { get; }
    }

    /// <summary>
    /// The chart's samples as they are exported: the series and the last cycle drawn.
    /// </summary>
    public interface IChartData
    {
        IEnumerable<XyDataSeriesExt> DataSeriesList { get; }
        int CurrentCycle { get; }
    }

    /// <summary>
    /// The chart's y-axes in the order they are drawn, left ones first.
    /// </summary>
    public interface IYAxesOwner
    {
        ObservableCollection<IAxis> YAxes { get; }
        void UpdateYAxisGridLine();
    }

    public interface ISciChartVM : ILoggableChart, IXAxisInfo, IChartData, IYAxesOwner, INotifyPropertyChanged
    {
        new IEnumerable<XyDataSeriesExt> DataSeriesList { get; }
        new DoubleRange XAxisDataRange { get; set; }
        new int CurrentCycle { get; set; }
        ObservableCollection<IRenderableSeriesViewModel> RenderableSeries { get; }
        IEnumerable<IAxis> ZoomPanYAxes { get; }
    }

    public interface INumericAxisExt
    {
        NumericAxis InnerAxis { get; }
        DoubleRange VisibleRange { get; set; }
    }
}
