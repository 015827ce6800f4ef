/*
 * Output-side I/O view model: passes IoType.Output to the shared base and exposes the I/O's
 * DoVariables collection as Variables.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.ObjectModel;

namespace KsTuning.RennoTo
{
  public class AfOutputVM : AfInputOutputVMBase
  {
    public AfOutputVM(IoCamp io, AlFramework alframework) : base(io, alframework, IoType.Output)
    { }

    public override ObservableCollection<IoVar> Variables {    get {  return _io.IoVarManager.DoVariables;  } }
  }
}
