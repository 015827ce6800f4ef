/*
 * Contract for starting an update loop synchronously and stopping it asynchronously.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiValuesUpdator
    {
        void StartUpdateLoop();
        Task StopUpdateLoop();
    }
}
