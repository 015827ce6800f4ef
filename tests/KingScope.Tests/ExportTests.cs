/*
 * Exports three series to a temporary CSV file twice, with the first flag true and then false, and
 * compares every line written. The header names each channel that has data, and each row holds a
 * cycle and one value per channel.
 */
using System.IO;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Model.DataSeries;
using Xunit;

namespace RennoLix.KINGSTAR.Scope.Tests
{
    /// <summary>
    /// The chart's export as ExportChartVM writes it: the series of two channels, after a sweep that has
    /// drawn up to cycle 3 over the sweep before it.
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public async Task TwoChannelsAreWrittenInTimeOrderOrInTheChartsOrder()
        {
            var position = new XyDataSeriesExt(null, SciChartNumericDataType.Double);
            // The name holds a comma, so the header writes it in quotes.
            position.InnerSeries.SeriesName = "Axis 0 Drive1, position";
            var input = new XyDataSeriesExt(null, SciChartNumericDataType.Int32);
            input.InnerSeries.SeriesName = "IO 1 EL1008";
            // An unnamed series with no points; the expected header and rows show it adds no
            // column.
            var deletedChannel = new XyDataSeriesExt(null, SciChartNumericDataType.Double);
            // Six cycles: position is x * 0.5 (0 to 2.5) and the input alternates 0 and 1.
            for (int x = 0; x < 6; x++)
            {
                ((XyDataSeries<int, double>)position.InnerSeries).Append(x, x * 0.5);
                ((XyDataSeries<int, int>)input.InnerSeries).Append(x, x % 2);
            }
            var file = Path.GetTempFileName();
            try
            {
                // With true and cycle 3, rows 4 and 5 (the sweep before) come first, then rows 0
                // to 3.
                await CsvExporter.ExportToFile(file, true, new[] { position, input, deletedChannel }, 3);
                Assert.Equal(new[] { "Cycle,\"Axis 0 Drive1, position\",IO 1 EL1008", "4,2,0", "5,2.5,1", "0,0,0", "1,0.5,1", "2,1,0", "3,1.5,1" },
                    File.ReadAllLines(file));

                // With false, the same data comes out in plain cycle order from 0 to 5.
                await CsvExporter.ExportToFile(file, false, new[] { position, input, deletedChannel }, 3);
                Assert.Equal(new[] { "Cycle,\"Axis 0 Drive1, position\",IO 1 EL1008", "0,0,0", "1,0.5,1", "2,1,0", "3,1.5,1", "4,2,0", "5,2.5,1" },
                    File.ReadAllLines(file));
            }
            finally
            {
                // Deleted even when an assert fails, so no temporary file is left behind.
                File.Delete(file);
            }
        }
    }
}
