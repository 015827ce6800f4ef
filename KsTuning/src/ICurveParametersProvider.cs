/*
 * Read-only motion-curve inputs: distance, acceleration, deceleration, jerk, velocity, integer
 * dwell, plus T-curve, repeat and reciprocate flags; CurveReverse alone is also settable.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace KsTuning
{
  public interface ICurveParametersProvider
  {
    double DistanceInputValue { get; }
    double AccelerationInputValue { get; }
    double DecelerationInputValue { get; }
    double JerkInputValue { get; }
    double VelocityInputValue { get; }
    int CurveDwellInputValue { get; }
    bool IsTCurveSelected { get; }

    bool CurveRepeat { get; }

    bool CurveReciprocate { get; }
    bool CurveReverse { get; set; }
    }
}
