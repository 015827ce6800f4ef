/*
 * Updates UI values asynchronously, taking a cancellation token from the caller.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiValuesAsyncUpdatable
    {
        Task UpdateUiValuesAsync(CancellationToken token);
    }
}
