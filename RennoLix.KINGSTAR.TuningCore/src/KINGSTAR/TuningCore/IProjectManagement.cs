/*
 * Minimal project management with Save and Close, both parameterless and synchronous.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectManagement
    {
        void Save();
        void Close();
    }
}
