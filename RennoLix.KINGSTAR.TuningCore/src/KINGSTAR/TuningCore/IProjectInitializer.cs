/*
 * Initializes a project from a file path with a given initial dirty state.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectInitializer
    {
        void InitProject(string filePath, bool dirtyState);
    }
}
