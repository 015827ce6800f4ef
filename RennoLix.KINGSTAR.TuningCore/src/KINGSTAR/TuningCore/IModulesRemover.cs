/*
 * Deletes a given axis camp or IO camp from the modules.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesRemover
    {
        void DeleteAxis(AxisCamp axis);
        void DeleteIO(IoCamp io);
    }
}
