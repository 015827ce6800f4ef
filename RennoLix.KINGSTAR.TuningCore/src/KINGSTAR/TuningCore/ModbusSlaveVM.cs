/*
 * View model that exposes the slave variable repository and a command that deletes the variable
 * passed to it from that repository.
 */
using GalaSoft.MvvmLight.Command;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusSlaveVM
    {
        private RelayCommand<IModbusSlaveVar> _deleteVarCommand;

        public ModbusSlaveVM(IModbusSlaveVariableRepository variableRepository)
        {
            VariableRepository = variableRepository ?? throw new ArgumentNullException();
        }

        public IModbusSlaveVariableRepository VariableRepository { get; }
        public RelayCommand<IModbusSlaveVar> DeleteVarCommand
        {
            get
            {
                // The command is created on first access and the same instance is reused after
                // that.
                return _deleteVarCommand ?? (_deleteVarCommand = new RelayCommand<IModbusSlaveVar>(
                               (IModbusSlaveVar param) => VariableRepository.Delete(param)));
            }
        }
    }
}
