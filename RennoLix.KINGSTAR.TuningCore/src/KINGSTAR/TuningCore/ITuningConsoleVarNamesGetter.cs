/*
 * Returns all variable names, and exposes a settable set of additional names alongside them.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ITuningConsoleVarNamesGetter
    {
        IEnumerable<string> GetAllNames();

        IEnumerable<string> AdditionalNames { get; set; }
    }
}
