/*
 * Contract for writing SubsystemData content back into configuration: per I/O module, per axis,
 * and subsystem-level settings.
 */
using RennoLix.KINGSTAR.ProjectLoader;
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface IDataToConfig
	{
		void LoadToIoConfig(IIoConfig config, IIoModel io, IoModuleData data);
		void LoadToAxisConfig(IAxisConfig config, IAxisModel axis, AxisData data);
		void LoadNonModuleDataToConfig(SubsystemData data);
	}
}
