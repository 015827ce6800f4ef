/*
 * Gives the cam chart code the two owner interfaces it needs without any window. The constructor
 * builds the position mode and the point repository, and the repository is handed the table
 * itself. The data, current, previous and next series are plain SciChart series that the updaters
 * fill and the tests read.
 */
using System.Linq;
using KsLanguage;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Core.Framework;

namespace ChartControls.Tests
{
    /// <summary>
    /// A cam table as the cam editor joins it: the repository, its chart data series and a position
    /// mode. The chart data is built here because ChartData and ChartControlVM name WPF colours.
    /// </summary>
    internal class Table : IChartData, ICurvePointsOwner
    {
        /// <summary>
        /// Runs once for the type, before the first table is built, so English is set whatever test
        /// comes first.
        /// </summary>
        static Table()
        {
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        /// <summary>
        /// masterSlave holds pairs in order: (0,0,10,5,20,8) splits into master 0,10,20 and slave
        /// 0,5,8. An odd count leaves one extra master value.
        /// </summary>
        public Table(bool masterAbsolute, bool slaveAbsolute, params double[] masterSlave)
        {
            Mode = new CamTablePositionMode { IsMasterAbsolute = masterAbsolute, IsSlaveAbsolute = slaveAbsolute };
            Repository = new ChartPointRepository(this, Mode);
            // With no values, the repository is left as its constructor made it.
            if (masterSlave.Length > 0)
            {
                Repository.ResetPoints(
                    masterSlave.Where((v, i) => i % 2 == 0).ToArray(),
                    masterSlave.Where((v, i) => i % 2 == 1).ToArray());
            }
        }

        public CamTablePositionMode Mode { get; }

        public ChartPointRepository Repository { get; }

        public XyDataSeries<double, double> DataSeries { get; } = new XyDataSeries<double, double>();

        public LineRenderableSeriesViewModel DataLine { get; } = new LineRenderableSeriesViewModel();

        public double[] X => Repository.TablePoints.Select(e => e.X).ToArray();

        /// <summary>
        /// ChartX reads the chart's data series, while X reads the repository's points, so the two
        /// can be compared.
        /// </summary>
        public double[] ChartX => DataSeries.XValues.ToArray();

        public XyDataSeries<double, double> CurrentCurveSeries { get; } = new XyDataSeries<double, double>();

        public XyDataSeries<double, double> PreviousCurveSeries { get; } = new XyDataSeries<double, double>();

        public XyDataSeries<double, double> NextCurveSeries { get; } = new XyDataSeries<double, double>();

        public ISuspendable Suspendable { get; set; }
    }
}
