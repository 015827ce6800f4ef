/*
 * Gathers the seven collaborators of the position editor into one object through constructor
 * injection, so a single DataContext gives the view the chart state, point data, curve and
 * pre/post lines, CSV commands and position mode.
 */
using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    /// <summary>
    /// A plain holder of the services the PositionEditor view binds to. The view reads
    /// ChartControlVM, ChartPointRepository and CamTablePositionMode when its DataContext is set.
    /// </summary>
    public class PositionEditorVM : IPositionEditorVM
    {
        /// <summary>
        /// Arguments are stored as given with no null checks, so a null surfaces only when a
        /// consumer dereferences that property.
        /// </summary>
        public PositionEditorVM(
            IChartControlVM chartControlVM,
            IChartPointRepository chartPointRepository,
            IXVisibleRangeChangeNotifier xVisibleRangeChangeNotifier,
            ICurvePointsOwner curvePointsOwner,
            IPrePostProfileLinesOwner prePostLinesOwner,
            IExportTableDataVM exportTableDataVM,
            ICamTablePositionMode camTablePositionMode)
        {
            ChartControlVM = chartControlVM;
            ChartPointRepository = chartPointRepository;
            XVisibleRangeChangeNotifier = xVisibleRangeChangeNotifier;
            CurvePointsOwner = curvePointsOwner;
            PrePostLinesOwner = prePostLinesOwner;
            ExportTableDataVM = exportTableDataVM;
            CamTablePositionMode = camTablePositionMode;
        }

        #region -- API --

        /// <summary>
        /// Every property is get-only and set once in the constructor, so these instances never
        /// change for the object's lifetime.
        /// </summary>
        public IChartControlVM ChartControlVM { get; }
        public IChartPointRepository ChartPointRepository { get; }

        public IXVisibleRangeChangeNotifier XVisibleRangeChangeNotifier { get; }
        public ICurvePointsOwner CurvePointsOwner { get; }

        public IPrePostProfileLinesOwner PrePostLinesOwner { get; }
        /// <summary>
        /// The CSV export and import commands sit on this object, so bindings reach them through
        /// this property.
        /// </summary>
        public IExportTableDataVM ExportTableDataVM { get; }
        public ICamTablePositionMode CamTablePositionMode { get; }

        #endregion
    }
}
