/*
 * Contract reporting an AxisSwitchUsage result for a given switch module configuration.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlaveUsageChecker
	{
		AxisSwitchUsage GetAxisSwitchUsage(IModuleConfig switchModule);
	}
}
