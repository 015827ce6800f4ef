/*
 * Checks the cam curve built from a table. Poly5EquationUpdater fits a fifth-order segment to each
 * pair of neighbouring points as the points change, and CurvePointsUpdater samples those segments
 * into the current series and into repeated cycles before and after it. Both tests go through
 * Table, which joins the repository, the position mode and the chart series.
 */
using System.Linq;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using RennoLix.KINGSTAR.CurveEquation;
using Xunit;

namespace ChartControls.Tests
{
    // The fifth-order segments between table points and the curve drawn from them.
    public class CurveTests
    {
        /// <summary>
        /// First derivative of the quintic. Below it is evaluated at 0 and at the segment length,
        /// so x counts from the segment's start.
        /// </summary>
        private static double Velocity(Poly5 p, double x) => 5 * p.F5 * x * x * x * x + 4 * p.F4 * x * x * x + 3 * p.F3 * x * x + 2 * p.F2 * x + p.F1;

        /// <summary>
        /// Second derivative, taken at the same two ends.
        /// </summary>
        private static double Acceleration(Poly5 p, double x) => 20 * p.F5 * x * x * x + 12 * p.F4 * x * x + 6 * p.F3 * x + 2 * p.F2;

        [Fact]
        public void EverySegmentMeetsItsEndPointsAtRest()
        {
            var table = new Table(true, true);
            // The updater listens before any point is added, so the segments checked below come
            // from the insert events.
            new Poly5EquationUpdater(table.Repository, table.Repository, table.Mode).StartListening();
            table.Repository.InsertPoint(90, 45, 1);
            table.Repository.InsertPoint(180, -30, 2);
            table.Repository.InsertPoint(30, 10, 1);

            var points = table.Repository.TablePoints;
            // The first point has no segment before it; every later point holds the segment that
            // leads to it from its predecessor.
            Assert.Null(points[0].PreviousToThisLine);
            for (int i = 1; i < points.Count; i++)
            {
                var line = points[i].PreviousToThisLine;
                double length = points[i].X - points[i - 1].X;
                Assert.Equal(points[i - 1].Y, line.GetY(points[i - 1].X), 9);
                Assert.Equal(points[i].Y, line.GetY(points[i].X), 9);
                // A rest-to-rest quintic is symmetric about its middle. Normalised,
                // s(t)=10t³−15t⁴+6t⁵ gives s(0.5)=1.25−0.9375+0.1875=0.5, so the midpoint lies at
                // the mean of the two end values.
                Assert.Equal((points[i - 1].Y + points[i].Y) / 2, line.GetY(points[i - 1].X + length / 2), 9);
                foreach (var x in new[] { 0, length })
                {
                    Assert.Equal(0, Velocity(line.Poly5, x), 9);
                    Assert.Equal(0, Acceleration(line.Poly5, x), 9);
                }
            }
        }

        [Fact]
        public void TheCurveRunsThroughTheTableAndRepeatsItBeforeAndAfter()
        {
            // The values alternate master and slave, giving points (0,0), (10,5) and (20,8).
            var table = new Table(true, true, 0, 0, 10, 5, 20, 8);
            var equations = new Poly5EquationUpdater(table.Repository, table.Repository, table.Mode);
            equations.StartListening();
            // The edit comes after listening starts, so the segments follow the new Y of 6 for the
            // middle point.
            table.Repository.EditPoint(1, null, 6);
            var curve = new CurvePointsUpdater(table.Repository, table);

            // The range −5 to 25 is wider than the table's 0 to 20, so the parts outside it go to
            // the previous and next series.
            curve.UpdatePoints(-5, 25);

            var current = table.CurrentCurveSeries;
            var points = table.Repository.TablePoints;
            foreach (var point in points)
            {
                // Each table X must appear exactly among the samples, with its Y unchanged.
                int i = current.XValues.IndexOf(point.X);
                Assert.True(i >= 0);
                Assert.Equal(point.Y, current.YValues[i]);
            }
            Assert.Equal(current.XValues.OrderBy(e => e), current.XValues);
            Assert.Equal(0, current.XValues.First());
            Assert.Equal(20, current.XValues.Last());
            // The first sample past 4 lies in the 0–10 segment, which points[1] holds.
            int sample = current.XValues.IndexOf(current.XValues.First(e => e > 4));
            Assert.Equal(points[1].PreviousToThisLine.GetY(current.XValues[sample]), current.YValues[sample], 9);

            // The cycle before ends where the table starts, one X and Y span lower; the one after begins one span higher.
            Assert.Equal(-5, table.PreviousCurveSeries.XValues.First());
            // The previous cycle starts at −5, which is table X 15 moved back one span of 20. Its
            // Y is the value at 15 less the Y span, 8 − 0 = 8.
            Assert.Equal(points[2].PreviousToThisLine.GetY(15) - 8, table.PreviousCurveSeries.YValues.First(), 9);
            double lastX = table.NextCurveSeries.XValues.Last();
            // The last sample can fall short of 25 by up to one sampling step.
            Assert.InRange(lastX, 24.9, 25);
            // lastX − 20 is about 5, which lies in the first segment; one cycle later, Y is 8
            // higher.
            Assert.Equal(points[1].PreviousToThisLine.GetY(lastX - 20) + 8, table.NextCurveSeries.YValues.Last(), 9);
        }
    }
}
