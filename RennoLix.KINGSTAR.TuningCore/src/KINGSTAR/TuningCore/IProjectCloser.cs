/*
 * Closes the project through one parameterless call.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectCloser
    {
        void CloseProject();
    }
}
