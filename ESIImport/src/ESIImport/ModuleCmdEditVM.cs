/*
 * Wraps a ModuleMailboxCoEInitCmd as an edit row, exposing it typed as ModuleCmd for reordering
 * and removal.
 */
using System.Collections;
using ESIParser;

namespace ESIImport
{
    public class ModuleCmdEditVM : CmdEditVM
    {
        public ModuleCmdEditVM(ModuleMailboxCoEInitCmd cmd, IList allCommands)
            : base(cmd, allCommands)
        {
            ModuleCmd = cmd;
        }

        public ModuleMailboxCoEInitCmd ModuleCmd { get; }
    }
}
