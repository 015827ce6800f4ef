/*
 * Read-only observable table points, plus X and Y spans that the pre/post line updater uses as
 * shift offsets.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.Collections.ObjectModel;

    public interface IChartPoints
    {
        ReadOnlyObservableCollection<ITablePoint> TablePoints { get; }

        double GetXProfileSpan();

        double GetYProfileSpan();
    }
}
