/*
 * Exposes the server log setting as a settings node, and its diff and error state follow that
 * setting.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Rtx64SettingsUI : UiNode
    {
        public Rtx64SettingsUI(IUiNode parent, ISubsystemConfig config) : base(parent)
        {
            ServerLog = config.ServerLog;

            WatchChildren(ServerLog);
        }

        public Setting<bool> ServerLog { get; }
    }
}
