/*
 * Declares a dialogue given an id, a core affinity, the data repository, a subsystem, a message
 * box service and a network to work with.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public interface IAddRuntimeDialogueService
    {
        void ShowDialogue(
            int id, 
            int coreAffinity, 
            IRuntimeDataRepository repo, 
            Subsystem subsystem, 
            IKMessageBoxService kMessageBoxService,
            Network _network);
    }
}
