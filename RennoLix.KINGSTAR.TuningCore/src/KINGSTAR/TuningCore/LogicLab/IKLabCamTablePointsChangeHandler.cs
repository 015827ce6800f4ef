/*
 * Contract to start listening, and to pause and resume reacting for LogicLab.
 */
namespace RennoLix.KINGSTAR.TuningCore.LogicLab {
	public interface IKLabCamTablePointsChangeHandler {
		void StartListening();
		void PauseReactionForLogicLab();
		void ResumeReactionForLogicLab();
	}
}
