/*
 * Contract returning axis, I/O and generic module configurations as enumerable sequences.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlaveConfigs
	{
		IEnumerable<IAxisConfig> GetAxisConfigs();
		IEnumerable<IIoConfig> GetIoConfigs();
		IEnumerable<IModuleConfig> GetModuleConfigs();
	}
}
