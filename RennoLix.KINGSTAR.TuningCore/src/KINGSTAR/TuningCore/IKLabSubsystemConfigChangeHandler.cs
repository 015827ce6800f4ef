/*
 * Subsystem config change handler that starts listening and can pause and resume its reactions
 * around LogicLab work.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IKLabSubsystemConfigChangeHandler
    {
        void StartListening();
        void PauseReactionsForLogicLab();
        void ResumeReactionsForLogicLab();
    }
}
