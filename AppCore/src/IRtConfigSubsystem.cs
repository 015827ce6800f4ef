/*
 * Reports the Windows processor count and whether the subsystem is configured.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRtConfigSubsystem
	{
		uint WindowsProcessors { get; }
		bool CheckIfConfigured();
	}
}
