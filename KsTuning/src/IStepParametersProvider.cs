/*
 * Step-move inputs: amplitude, integer dwell, repeat and reciprocate flags; StepReverse alone is
 * settable.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace KsTuning
{
  public interface IStepParametersProvider
  {
    double AmplitudeInputValue { get; }
    bool StepRepeat { get; }
    bool StepReciprocate { get; }
    bool StepReverse { get; set; }
    int StepDwellInputValue { get; }
  }
}
