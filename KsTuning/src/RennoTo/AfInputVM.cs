/*
 * Input-tab view model: it passes IoType.Input to the base so that lengths, watched variables and
 * commands use the input side, and it exposes the DI list.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.ObjectModel;

namespace KsTuning.RennoTo
{
    public class AfInputVM : AfInputOutputVMBase
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="io"></param>
        /// <param name="alframework"></param>
        public AfInputVM(IoCamp io, AlFramework alframework)
            : base(io, alframework, IoType.Input)
        {

        }

        public override ObservableCollection<IoVar> Variables => _io.IoVarManager.DiVariables;
    }
}
