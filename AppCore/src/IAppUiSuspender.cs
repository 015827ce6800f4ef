/*
 * A contract to suspend the UI with a message and later resume it.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IAppUiSuspender
	{
		void Suspend(string message);
		void Resume();
	}
}
