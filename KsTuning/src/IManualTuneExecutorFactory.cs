/*
 * Builds an ITuningMoveExecutor from a tuning move, expander view model, control mode and section
 * name.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
  public interface IManualTuneExecutorFactory
  {
    ITuningMoveExecutor Create(ITuningMove tuningMove, IExpanderVM expanderVM, McControlMode controlMode, string expandSectionName);
  }
}
