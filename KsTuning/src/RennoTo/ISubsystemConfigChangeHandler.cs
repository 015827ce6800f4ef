/*
 * Listens for subsystem config changes; its reactions can be paused for LogicLab.
 */
namespace KsTuning.RennoTo
{
	public interface ISubsystemConfigChangeHandler
	{
		void StartListening();

		void PauseReactionsForLogicLab();
		void ResumeReactionsForLogicLab();
	}
}
