/*
 * Contract exposing one call, StartDetecting, which starts the handler's change detection.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface IProjectConfigChangeHandler
	{
		void StartDetecting();
	}
}
