/*
 * One tuning motion, run asynchronously and given a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace KsTuning
{
  public interface ITuningMove
  {
    Task Move(CancellationToken token);
  }
}
