/*
 * Read-only constant-speed inputs: a double velocity and an integer run time.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace KsTuning
{
  public interface IConstantSpeedParametersProvider
  {
    double SpeedVelocityInputValue { get; }
    int SpeedRunTimeInputValue { get; }
  }
}
