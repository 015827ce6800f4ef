/*
 * Factory contract that returns an IAutoTuner for one axis and loop type.
 */
using RennoLix.KINGSTAR.LogicLabx64LibsWrapper;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
  public interface IAutoTunerFactory
  {
    IAutoTuner Create(IAxisModel axis, AutoTunerLoopType looptype);
  }
}
