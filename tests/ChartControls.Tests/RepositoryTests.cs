/*
 * Drives the cam table's point repository through a Table helper. Its first argument picks
 * absolute (true) or relative (false) master positions, and its trailing numbers are master and
 * slave pairs. The tests edit, insert, remove and select points. They check that the table's X and
 * the chart's ChartX stay equal and that ValidMasterCoordinate checks master order. They also
 * check that CSV export and import round-trip, including under a decimal-comma culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using Xunit;

namespace ChartControls.Tests
{
    // The point repository's rules: table and chart series stay aligned, master positions keep their order.
    public class RepositoryTests
    {
        [Fact]
        public void AnAbsoluteMasterInputMustStayBetweenItsNeighbours()
        {
            var table = new Table(true, true, 0, 0, 10, 1, 20, 2);
            var point = (TablePoint)table.Repository.TablePoints[1];
            // What the cam editor sets when row 1 starts editing.
            var limits = table.Repository.PointEditingLimitationInfo;
            limits.MinMasterValue_ForAbsolutePosition = 0;
            limits.MaxMasterValue_ForAbsolutePosition = 20;
            // With minimum editing not allowed, both bounds are exclusive: 0 and 20 are refused as
            // well as 25, and "abc" is refused because it is not a number.
            limits.IsMasterValueEditMinAllowed = false;

            foreach (var refused in new[] { "25", "20", "0", "abc" })
            {
                point.MasterInput = refused;
                Assert.True(point.HasErrors);
                Assert.NotNull(point.GetErrors(nameof(TablePoint.MasterInput)).Cast<string>().Single());
                // A refused input only records the error: the point keeps 10 and the chart is not
                // moved.
                Assert.Equal(10, point.MasterValue);
                Assert.Equal(new double[] { 0, 10, 20 }, table.ChartX);
            }

            point.MasterInput = "15";
            Assert.False(point.HasErrors);
            Assert.Equal(new double[] { 0, 15, 20 }, table.X);
            Assert.Equal(new double[] { 0, 15, 20 }, table.ChartX);
            Assert.True(table.Repository.ValidMasterCoordinate(true));

            table.Repository.ResetPoints(new double[] { 0, 10, 10 }, new double[] { 0, 1, 2 });
            // The equal masters 10 and 10 fail the order check, which needs strictly increasing
            // positions.
            Assert.False(table.Repository.ValidMasterCoordinate(true));
        }

        [Fact]
        public void RelativePointsFollowThePointBeforeThem()
        {
            var table = new Table(false, true, 0, 0, 10, 1, 10, 2);
            Assert.Equal(new double[] { 0, 10, 20 }, table.X);

            // A drag of point 1 to X 12 changes its step; the point after it keeps its own.
            table.Repository.EditPoint(1, 12, null);
            // In relative mode MasterValue is the step from the point before: 0 + 12 = 12, and
            // point 2 keeps its step of 10, so it lands at 22.
            Assert.Equal(12, table.Repository.TablePoints[1].MasterValue);
            Assert.Equal(new double[] { 0, 12, 22 }, table.X);
            Assert.Equal(new double[] { 0, 12, 22 }, table.ChartX);

            table.Repository.RemovePointAt(1);
            // Removing point 1 leaves point 2's step of 10, now counted from point 0.
            Assert.Equal(new double[] { 0, 10 }, table.X);
            Assert.Equal(new double[] { 0, 10 }, table.ChartX);
            Assert.True(table.Repository.ValidMasterCoordinate(false));

            table.Repository.InsertPoint(-5, 0, 1);
            // Inserted at index 1 with a step of -5, the point lands at -5, and the next point's
            // step of 10 carries that point to 5; the negative step fails the order check.
            Assert.Equal(new double[] { 0, -5, 5 }, table.ChartX);
            Assert.False(table.Repository.ValidMasterCoordinate(false));
        }

        [Fact]
        public void RemovingTheSelectionKeepsTableChartAndRatiosInStep()
        {
            var table = new Table(true, true, 0, 0, 10, 10, 20, 30, 30, 30, 40, 0);
            // The updater listens to the repository, so slave velocity ratios are recomputed after
            // the removal.
            new SlaveVelocityRatioUpdater(table.Repository, table.Repository, table.Mode).StartListening();
            var points = table.Repository.TablePoints;
            table.Repository.SelectedPoints = new List<ITablePoint> { points[1], points[3] };
            // The selection is mirrored into the chart series metadata.
            Assert.True(table.DataSeries.Metadata[3].IsSelected);

            table.Repository.RemoveAllSelected();

            Assert.Equal(new double[] { 0, 20, 40 }, table.X);
            Assert.Equal(new double[] { 0, 20, 40 }, table.ChartX);
            Assert.Equal(new double[] { 0, 30, 0 }, table.DataSeries.YValues);
            Assert.Empty(table.Repository.SelectedPoints);
            // Ratios of the remaining segments, with the first point skipped: (30 - 0) / (20 - 0)
            // = 1.5 and (0 - 30) / (40 - 20) = -1.5.
            Assert.Equal(new[] { 1.5, -1.5 }, table.Repository.TablePoints.Skip(1).Select(e => e.SlaveVelocityRatio));
        }

        [Fact]
        public void DeletingWithNothingSelectedKeepsTheTableAndLaterSelectionsWork()
        {
            var table = new Table(true, true, 0, 0, 10, 10, 20, 30);

            // With an empty selection the removal keeps all three points, and a selection made
            // afterwards still marks the chart metadata and removes its point.
            table.Repository.RemoveAllSelected();

            Assert.Equal(new double[] { 0, 10, 20 }, table.X);
            var points = table.Repository.TablePoints;
            table.Repository.SelectedPoints = new List<ITablePoint> { points[1] };
            Assert.True(table.DataSeries.Metadata[1].IsSelected);
            table.Repository.RemoveAllSelected();
            Assert.Equal(new double[] { 0, 20 }, table.X);
        }

        [Fact]
        public async Task AnExportedTableReadsBackAsTheSamePoints()
        {
            var source = new Table(true, true, 0, 0, 12.5, 3.25, 40, -7);
            var file = Path.GetTempFileName();
            try
            {
                await new CsvExporter(source.Mode, source.Repository, source.Repository).Export(file);
                var target = new Table(true, true);
                // A fresh empty table reads the file back through the same CsvExporter type.
                var importer = new CsvExporter(target.Mode, target.Repository, target.Repository);
                await importer.Import(file);

                Assert.Equal(source.Repository.TablePoints.Select(e => e.MasterValue), target.Repository.TablePoints.Select(e => e.MasterValue));
                Assert.Equal(source.Repository.TablePoints.Select(e => e.SlaveValue), target.Repository.TablePoints.Select(e => e.SlaveValue));
                Assert.Equal(source.ChartX, target.ChartX);

                // Master positions that do not increase are refused, and the table stays as it was.
                File.WriteAllLines(file, new[] { "0,0", "5,1", "5,2" });
                await Assert.ThrowsAsync<CsvParsingException>(() => importer.Import(file));
                Assert.Equal(new[] { 0, 12.5, 40 }, target.X);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task AnExportedTableReadsBackUnderADecimalCommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 12.5 as 12,5, so export and import must agree on the number format
            // whatever the current culture is.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var file = Path.GetTempFileName();
            try
            {
                var source = new Table(true, true, 0, 0, 12.5, 3.25, 40, -7);
                await new CsvExporter(source.Mode, source.Repository, source.Repository).Export(file);
                var target = new Table(true, true);
                await new CsvExporter(target.Mode, target.Repository, target.Repository).Import(file);

                Assert.Equal(new[] { 0, 12.5, 40 }, target.X);
                Assert.Equal(new[] { 0, 3.25, -7 }, target.Repository.TablePoints.Select(e => e.SlaveValue));
            }
            finally
            {
                // The culture is restored in finally because CurrentCulture stays set on the
                // thread for the tests that run after this one.
                CultureInfo.CurrentCulture = culture;
                File.Delete(file);
            }
        }
    }
}
