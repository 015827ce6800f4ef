/*
 * Reports how a switch module is used by axes, given the switch module's config.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleUsageChecker
    {
        AxisSwitchUsage GetAxisSwitchUsage(IModuleConfig switchModule);
    }
}
