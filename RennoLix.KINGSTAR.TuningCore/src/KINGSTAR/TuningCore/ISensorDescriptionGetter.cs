/*
 * Returns a description string for a switch, given either its config or the switch object itself.
 */
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISensorDescriptionGetter
    {
        string GetDesc(SwitchConfig switchConfig);
        string GetDesc(Switch switchObject);
    }
}
