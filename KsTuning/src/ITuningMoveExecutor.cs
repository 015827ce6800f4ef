/*
 * Runs a tuning move asynchronously, exposing its cancellation source and a change-notified
 * running flag.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace KsTuning
{
  public interface ITuningMoveExecutor : INotifyPropertyChanged
  {
    Task Execute();
    CancellationTokenSource CancelSource { get; }
    bool IsRunning { get; }
  }
}
