/*
 * Listens for slave config changes; its reactions can be paused for LogicLab.
 */
namespace KsTuning.RennoTo
{
	public interface ISlavesConfigChangeHandler
	{
		void StartListening();

		void PauseReactionsForLogicLab();
		void ResumeReactionsForLogicLab();
	}
}
