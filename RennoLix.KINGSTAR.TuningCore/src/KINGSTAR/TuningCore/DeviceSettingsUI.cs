/*
 * Presents the device-creation options of the subsystem config as a settings node. The constructor
 * takes the three settings from the config and passes them to WatchChildren, so the node's diff
 * and error state follow them.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DeviceSettingsUI : UiNode
    {
        public DeviceSettingsUI(IUiNode parent, ISubsystemConfig config) : base(parent)
        {
            IsAllowedToCreateSimulatedDevices = config.IsAllowedToCreateSimulatedDevices;
            RequestedAxisCount = config.RequestedAxisCount;
            RequestedIoCount = config.RequestedIoCount;

            WatchChildren(IsAllowedToCreateSimulatedDevices, RequestedAxisCount, RequestedIoCount);
        }

        public Setting<int> RequestedAxisCount { get; }

        public Setting<int> RequestedIoCount { get; }

        public Setting<bool> IsAllowedToCreateSimulatedDevices { get; }
    }
}
