/*
 * Holds the custom module name as a setting, together with its configured value as a plain string.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleNameConfig
    {
        Setting<string> CustomName { get; }
        string CustomNameConfigVal { get; }
    }
}
