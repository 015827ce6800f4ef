/*
 * Observable repository of Modbus slave variables, exposed read-only, with queries by block and
 * operations to add, delete, clear and sort.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSlaveVariableRepository : INotifyPropertyChanged
    {
        ReadOnlyObservableCollection<IModbusSlaveVar> Variables { get; }

        IEnumerable<IModbusSlaveVar> GetBlockVariablesForBlock(ModbusBlock block);

        /// <summary>
        /// The parameterless Add returns a bool, while the PlcVar overload returns nothing.
        /// </summary>
        bool Add();
        void Add(PlcVar plcVar);
        void Delete(IModbusSlaveVar variable);
        void Clear();

        /// <summary>
        /// Sorting takes a SortDescription, which pairs a property name with a direction.
        /// </summary>
        void SortVariables(SortDescription sortDesc);
    }
}
