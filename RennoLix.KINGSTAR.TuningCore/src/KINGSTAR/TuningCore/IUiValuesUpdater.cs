/*
 * Starts the UI update loop synchronously and stops it asynchronously, so callers can await the
 * stop.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiValuesUpdater
    {
        void StartUpdateLoop();
        Task StopUpdateLoop();
    }
}
