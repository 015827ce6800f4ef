/*
 * Evaluates the curve's Y for an X in any of the three profiles by shifting X into the current
 * profile, evaluating the one equation there and shifting Y back.
 */
using System;
using RennoLix.KINGSTAR.CurveEquation;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public static class CurveYGetter
    {
        public static double GetY(double x, ProfileInfo profileInfo, Poly5WithOffset poly5Equation)
        {
            var profile = profileInfo.ProfileType;
            switch (profile)
            {
                case ProfileType.Current:
                    return poly5Equation.GetY(x);

                // E.g. XSpan 360 and YSpan 100: a previous-profile x of -20 evaluates GetY(340)
                // and subtracts 100; Next applies the opposite shifts.
                case ProfileType.Previous:
                    var xCurrent = x + profileInfo.ProfileXSpan;
                    return poly5Equation.GetY(xCurrent) - profileInfo.ProfileYSpan;

                case ProfileType.Next:
                    var xAfter2Loop = x - profileInfo.ProfileXSpan;
                    return poly5Equation.GetY(xAfter2Loop) + profileInfo.ProfileYSpan;
            }

            throw new NotSupportedException();
        }
    }
}
