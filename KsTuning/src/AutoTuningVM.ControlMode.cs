/*
 * Declares the two auto-tune control modes, Velocity and Torque, and a factory contract that
 * builds an AutoTuningVM for a given mode.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;

namespace KsTuning
{
  public enum AutoTuneControlMode
  {
    Velocity,
    Torque,
  }

  public interface IAutoTuningVmFactory
  {
    AutoTuningVM Create(AutoTuneControlMode controlMode);
  }
}
