// Stands in for the EtherCAT runtime's splines of an axis group (CreateSpline, MoveSpline and DeleteSpline of 004's
// and 013's Motion): a group keeps each spline created on it by its id, with its mode, dimension, points and each
// point's velocity, acceleration, deceleration and jerk, until it is deleted. A spline move takes the group's first
// Dimension slots from where they stand through every point, each coordinate along a natural cubic spline over time:
// the points are reached at times spread along the chords so that the whole curve takes the move's Time or, without
// a Time, each chord at the velocity of the point it reaches. The other slots stay. The points are in the move's
// coordinate system (Kinematics.cs). The path coordinate of a spline move is its time, laid as the group's other
// paths are (Groups.cs), so it runs, waits behind other commands and is aborted as they are. A spline whose points
// have no coordinates (the callers' table mode) is not served.
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class Spline
    {
        public McSplineMode Mode;
        public int Dimension;
        /// <summary>Each point's coordinates, Dimension of them.</summary>
        public double[][] Points;
        /// <summary>Each point's velocity, acceleration, deceleration and jerk.</summary>
        public double[][] Profile;
    }

    internal partial class Bus
    {
        public KsError CreateSpline(Group group, int id, Spline spline)
        {
            if (group == null)
                return KsError.errWrongParameter;
            group.Splines[id] = spline;
            return KsError.errNoError;
        }

        public KsError DeleteSpline(Group group, int id) =>
            group != null && group.Splines.Remove(id) ? KsError.errNoError : KsError.errWrongParameter;

        /// <summary>Moves the group along a spline it holds, over the time (or at its points' velocities without one).</summary>
        public Command MoveSpline(Group group, int id, McCoordSystem system, McBufferMode mode, double time)
        {
            Spline spline = null;
            if (group == null || !group.Splines.TryGetValue(id, out spline) || time < 0 || time == 0 && spline.Profile.Any(p => p[0] <= 0))
                return Immediate(KsError.errWrongParameter);
            return MovePath(group, spline.Dimension, mode, 1, system, (from, last) => Cubic(from, spline, time));
        }

        /// <summary>The spline's curve from where the slots stand, its path coordinate the time.</summary>
        public static Curve Cubic(double[] from, Spline spline, double time)
        {
            // The knots: where the slots stand, then each point that is not where the one before is.
            var knots = new List<double[]> { from };
            var times = new List<double> { 0 };
            for (int i = 0; i < spline.Points.Length; i++)
            {
                double[] knot = from.Select((p, j) => j < spline.Dimension ? spline.Points[i][j] : p).ToArray();
                double chord = Math.Sqrt(knot.Zip(knots.Last(), (a, b) => (a - b) * (a - b)).Sum());
                if (chord == 0)
                    continue;
                knots.Add(knot);
                times.Add(times.Last() + (time > 0 ? chord : chord / spline.Profile[i][0]));
            }
            if (knots.Count == 1)
                return Curve.Line(from, from);
            double scale = time > 0 ? time / times.Last() : 1;
            double[] x = times.Select(t => t * scale).ToArray();
            int n = x.Length - 1;
            double[][] y = Enumerable.Range(0, spline.Dimension).Select(j => knots.Select(k => k[j]).ToArray()).ToArray();
            double[][] m = y.Select(values => Bends(x, values)).ToArray();
            return new Curve
            {
                Length = x[n], End = knots[n],
                At = s =>
                {
                    double u = Math.Max(0, Math.Min(s, x[n]));
                    int i = 0;
                    while (i < n - 1 && u > x[i + 1])
                        i++;
                    double h = x[i + 1] - x[i], a = x[i + 1] - u, b = u - x[i];
                    double[] position = (double[])from.Clone();
                    for (int j = 0; j < y.Length; j++)
                        position[j] = (m[j][i] * a * a * a + m[j][i + 1] * b * b * b) / (6 * h)
                            + (y[j][i] / h - m[j][i] * h / 6) * a + (y[j][i + 1] / h - m[j][i + 1] * h / 6) * b;
                    return position;
                },
            };
        }

        /// <summary>The second derivatives at the knots of the natural cubic spline through the values at the times.</summary>
        private static double[] Bends(double[] x, double[] y)
        {
            int n = x.Length - 1;
            double[] m = new double[n + 1], c = new double[n + 1], d = new double[n + 1];
            for (int i = 1; i < n; i++)
            {
                double h0 = x[i] - x[i - 1], h1 = x[i + 1] - x[i], pivot = 2 * (h0 + h1) - h0 * c[i - 1];
                c[i] = h1 / pivot;
                d[i] = (6 * ((y[i + 1] - y[i]) / h1 - (y[i] - y[i - 1]) / h0) - h0 * d[i - 1]) / pivot;
            }
            for (int i = n - 1; i > 0; i--)
                m[i] = d[i] - c[i] * m[i + 1];
            return m;
        }
    }
}
