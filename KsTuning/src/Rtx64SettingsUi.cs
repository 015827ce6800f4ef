/*
 * Builds a UI node holding only the verbosity setting from the subsystem config and registers it
 * with the base node's WatchChildren.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using KScope;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
  public class Rtx64SettingsUI : UiNode
  {
    public Rtx64SettingsUI(UiNode parent, ISubsystemConfig config) : base(parent)
    {
      Verbosity = config.Verbosity;

      WatchChildren(new ISettingState[]{Verbosity});
    }

    public Setting<bool> Verbosity { get; }
  }
}
