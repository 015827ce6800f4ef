/*
 * Bundles one position editor's collaborators: chart view model, point repository, curve and
 * pre/post line owners, CSV commands and the visible X range notifier.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IPositionEditorVM
    {
        IChartControlVM ChartControlVM { get; }

        IChartPointRepository ChartPointRepository { get; }

        ICurvePointsOwner CurvePointsOwner { get; }

        IExportTableDataVM ExportTableDataVM { get; }

        IPrePostProfileLinesOwner PrePostLinesOwner { get; }

        IXVisibleRangeChangeNotifier XVisibleRangeChangeNotifier { get; }
    }
}
