namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using SciChart.Charting.Model.ChartSeries;
    using SciChart.Core.Framework;

    /// <summary>
    /// Also owns the chart zoomer that ZoomToFitTrigger calls after every table reset.
    /// </summary>
    public interface IChartControlVM : ISuspendableOwner, INotifyPropertyChanged, IChartZoomerOwner
    {
        /// <summary>
        /// Series view models the chart renders; adding or removing one changes what is drawn.
        /// </summary>
        ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels { get; }

        /// <summary>
        /// Decimal Place Count representing the num of digits after the decimal point sign.
        /// When the value is null, not set, just use the default format.
        /// </summary>
        int? DecimalPlaceCount { get; }

        /// <summary>
        /// The formatting string for cursor text. eg. "Pos: {0:F2}, Vel {1:F2}",
        /// must have only TWO format item: {0}, {1}
        /// </summary>
        string CursorTextFormatting { get; }

        /// <summary>
        /// If the points are connected by straight lines, or catmul-rom curve
        /// default is straight lines, it means only 2 points per segment are needed to draw
        /// </summary>
        bool IsConnectedByStraightLine { get; set; }

        /// <summary>
        /// Periodic table makes the points following the pattern of Sine, Cos
        /// from 0 to 360 degree for X
        /// from -180 to 180 degree for Y
        /// Which means if IsPeriodic Is TRUE, only X axis table is available, Y axis input is not allowed
        /// </summary>
        bool IsPeriodic { get; set; }

        void ChangeXVisibleRange(double xMin, double xMax);

        void ChangeYVisibleRange(double yMin, double yMax);

        /// <summary>
        /// The minimum X that is definitely visible on the screen
        /// Some points may look out of the visible range a bit due to size
        /// </summary>
        double MinVisibleX { get; }

        /// <summary>
        /// The maximum X that is definitely visible on the screen
        /// Some points may look out of the visible range a bit due to size
        /// </summary>
        double MaxVisibleX { get; }

        /// <summary>
        /// Y counterparts of MinVisibleX and MaxVisibleX.
        /// </summary>
        double MinVisibleY { get; }

        double MaxVisibleY { get; }

        bool HasRangeData { get; }
    }
}
