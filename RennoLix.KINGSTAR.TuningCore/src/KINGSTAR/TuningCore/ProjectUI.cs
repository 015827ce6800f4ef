/*
 * Root UI node with no parent that watches the subsystem, axes and I/O module nodes as its
 * children.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ProjectUI : UiNode
    {
        public ProjectUI(SubsystemUI subsystemUI, AxesUI axesUI, IoModulesUI ioModulesUI)
            : base(null)
        {
            WatchChildren(new ISettingState[] { subsystemUI, axesUI, ioModulesUI });
        }
    }
}
