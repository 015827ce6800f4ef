/*
 * Declares an IP entry dialogue; VirtualNetworkVM treats a null return as cancel.
 */
namespace RennoLix.KINGSTAR.RuntimeSettings
{
   public interface IConfigIpDialogueService
   {
        string ShowDialogue(string ip);
   }
}
