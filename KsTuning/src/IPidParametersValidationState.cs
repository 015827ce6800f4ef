/*
 * Exposes PID parameter validity; change notification lets bindings follow IsPidParamsValid.
 */
using System.ComponentModel;

namespace KsTuning
{
  public interface IPidParametersValidationState : INotifyPropertyChanged
  {
    bool IsPidParamsValid { get; }
  }
}
