/*
 * Builds a UI node for device settings, taking the simulated-device permission and the requested
 * axis and I/O counts from the subsystem config, exposing them as get-only properties and
 * registering all three with the base node's WatchChildren.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using KScope;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
  public class DeviceSettingsUI : UiNode
  {
    public DeviceSettingsUI(UiNode parent, ISubsystemConfig config) : base(parent)
    {
      IsAllowedToCreateSimulatedDevices = config.IsAllowedToCreateSimulatedDevices;
      RequestedAxisCount = config.RequestedAxisCount;
      RequestedIoCount = config.RequestedIoCount;

      WatchChildren(new ISettingState[]{IsAllowedToCreateSimulatedDevices, RequestedAxisCount, RequestedIoCount});
    }

    public Setting<int> RequestedAxisCount { get; }
    public Setting<int> RequestedIoCount { get; }
    public Setting<bool> IsAllowedToCreateSimulatedDevices { get; }
  }
}
