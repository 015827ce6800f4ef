/*
 * Contract for producing a SubsystemData snapshot from the current configuration.
 */
using RennoLix.KINGSTAR.ProjectLoader;
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface IConfigToData
	{
		SubsystemData ToSubsystemData();
	}
}
