/*
 * Builds quintic curves for cam motion between two points. GetPoly5 computes coefficients for a
 * curve that starts at the origin and ends at the given point. GetPoly5WithOffset shifts that
 * curve so it starts at an arbitrary point. Poly5 and Poly5WithOffset then evaluate y for any x.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.CurveEquation
{
    public static class Poly5EquationCalculator
    {
        public static Poly5 GetPoly5(Point end)
        {
            double s = end.X;

            // With e fixed at zero the formulas reduce to F1 = -s, F3 = -s, F4 = 0 and F8 =
            // 30·cs/s⁵. The result is y = cs·(6t⁵ − 15t⁴ + 10t³) with t = x/s.
            double e = 0;

            double cs = end.Y;

            double x = 0;
            // An end X of zero makes these denominators zero, so the coefficients come out as NaN.
            double F1 = (-e * e * e - s * s * s - e * e * s * 1.0 / 2.0 - e * s * s * 1.0 / 2.0) / (e * e + s * s + 18 * e * s);
            double F3 = (e + s + 4 * F1) / 3;
            double F4 = (-e * e - s * s - e * s * 1.0 / 2.0 - F1 * (e + s)) / 6;
            double F8 = (cs - x) /
                        ((s * s * s * s * s - e * e * e * e * e) / 5 + (F3 - e - s) * (s * s * s * s - e * e * e * e) / 4 +
                         (e * s - F3 * (e + s) + F4) * (s * s * s - e * e * e) / 3 + (F3 * e * s - F4 * (e + s)) * (s * s - e * e) / 2 + F4 * e * s * (s - e));
            // On the right-hand side, F3, F4 and F1 are the locals computed above, not the
            // properties being set. For end (2, 4) this gives F5 = 0.75, F4 = −3.75, F3 = 5 and
            // the rest 0, so GetY(1) = 2 and GetY(2) = 4.
            return new Poly5
            {
                F5 = F8 / 5,
                F4 = F8 * (F3 - e - s) / 4,
                F3 = F8 * (e * s - F3 * (e + s) + F4) / 3,
                F2 = F8 * (F3 * e * s - F4 * (e + s)) / 2,
                F1 = F8 * F4 * e * s,
                F0 = x - F8 / 5 * e * e * e * e * e - F8 * (F3 - e - s) / 4 * e * e * e * e -
                     F8 * (e * s - F3 * (e + s) + F4) / 3 * e * e * e - F8 * (F3 * e * s - F4 * (e + s)) / 2 * e * e -
                     F8 * F4 * e * s * e
            };
        }

        /// <summary>
        /// For start (1, 1) and end (3, 5), the curve is built for (2, 4). GetY(2) then returns
        /// Poly5.GetY(1) + 1 = 3, the midpoint of the move.
        /// </summary>
        public static Poly5WithOffset GetPoly5WithOffset(Point start, Point end)
        {
            var poly5 = GetPoly5(new Point(end.X - start.X, end.Y - start.Y));
            return new Poly5WithOffset
            {
                Poly5 = poly5,
                OffsetX = start.X,
                OffsetY = start.Y,
            };
        }
    }


    public class Poly5WithOffset
    {
        public Poly5 Poly5 { get; set; }
        public double OffsetY { get; set; }
        public double OffsetX { get; set; }

        public double GetY(double x)
        {
            return Poly5.GetY(x - OffsetX) + OffsetY;
        }
    }

    public class Poly5
    {
        public double F5 { get; set; }
        public double F4 { get; set; }
        public double F3 { get; set; }
        public double F2 { get; set; }
        public double F1 { get; set; }
        public double F0 { get; set; }

        public double GetY(double x)
        {
            return F5 * x * x * x * x * x
                 + F4 *     x * x * x * x
                 + F3 *         x * x * x
                 + F2 *             x * x
                 + F1 *                 x
                 + F0;
        }
    }
}
