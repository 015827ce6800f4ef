/*
 * Named module configuration that adds input and output lengths as settings, plus observable
 * collections of input and output variables.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleIoConfig : IModuleNameConfig
    {
        Setting<uint> InputLength { get; }
        Setting<uint> OutputLength { get; }

        /// <summary>
        /// Both collections have setters, so bindings must cope with the whole collection being
        /// replaced.
        /// </summary>
        ObservableCollection<IInputVar> InputVariables { get; set; }
        ObservableCollection<IOutputVar> OutputVariables { get; set; }
    }
}
