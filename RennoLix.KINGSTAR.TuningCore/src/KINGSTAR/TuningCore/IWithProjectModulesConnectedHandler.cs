/*
 * Configures connected modules from project data asynchronously, given a config state backup, and
 * returns a cancel action.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IWithProjectModulesConnectedHandler
    {
        Task<CancelAction> ConfigureModulesByData(ConfigStateBackup backup);
    }
}
