/*
 * Resets modules from the online ones, or clears all modules, only the axes, or only the IO
 * modules.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesResetter
    {
        void ResetByOnlineModules();
        void Clear();
        void ClearAxes();
        void ClearIoModules();
    }
}
