/*
 * Updates UI values synchronously in one parameterless call.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiValuesUpdatable
    {
        void UpdateUiValues();
    }
}
