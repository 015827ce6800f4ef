/*
 * Asynchronously selects axes for motion and downloads default settings, returning a cancel
 * action.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface INoProjectModulesConnectedHandler
    {
        Task<CancelAction> SelectAxesForMotionAndDownloadDefaultSettings();
    }
}
