/*
 * Builds a UI node for axis settings: the constructor takes the access mode and five boolean
 * switches from the subsystem config, exposes them as get-only properties and hands all six to the
 * base node's WatchChildren.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using KScope;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
  public class AxisSettingsUI : UiNode
  {
    public AxisSettingsUI(UiNode parent, ISubsystemConfig config) : base(parent)
    {
      Access = config.Access;
      Torque = config.Torque;
      SynchronizedControlMode = config.SynchronizedControlMode;
      ServoInput = config.ServoInput;
      ServoOutput = config.ServoOutput;
      InternalPosition = config.InternalPosition;

      // The array is built from the properties, so every assignment above must come first.
      WatchChildren(new ISettingState[]{Access, Torque, SynchronizedControlMode, ServoInput, ServoOutput, InternalPosition});
    }

    public Setting<AccessModeWrapper> Access { get; }
    public Setting<bool> Torque { get; }
    public Setting<bool> SynchronizedControlMode { get; }
    public Setting<bool> ServoInput { get; }
    public Setting<bool> ServoOutput { get; }
    public Setting<bool> InternalPosition { get; }
  }
}
