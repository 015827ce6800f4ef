/*
 * Returns an error string for a given switch config.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISensorErrorGetter
    {
        string GetError(SwitchConfig switchConfig);
    }
}
