/*
 * Shows the IP dialogue owned by the application window. Returns the trimmed address after a
 * confirmed valid entry, or null when the dialogue closes any other way.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class ConfigIpDialogueService : IConfigIpDialogueService
    {
        private readonly IWindow _window;

        public ConfigIpDialogueService(IWindow window)
        {
            _window = window;
        }

        public string ShowDialogue(string ip)
        {
            var dialogue = new ConfigIpDialogue(ip);
            _window.OwnWindow(dialogue);
            return dialogue.ShowDialog() == true ? dialogue.Ip : null;
        }
    }
}
