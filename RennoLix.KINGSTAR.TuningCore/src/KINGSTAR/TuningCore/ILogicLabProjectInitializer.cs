/*
 * Resets LogicLab project data, initializes the environment and writes the ST scripts when needed.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILogicLabProjectInitializer
    {
        void ResetProjectData();
        void InitializeEnvironment();
        void WriteStScriptsIfNecessary();
    }
}
