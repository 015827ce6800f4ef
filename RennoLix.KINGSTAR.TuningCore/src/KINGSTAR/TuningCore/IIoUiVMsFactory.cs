/*
 * Factory that builds the IO UI view-models and returns them as an untyped object, which the
 * caller has to cast.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoUiVMsFactory
    {
        object BuildUiVMs();
    }
}
