/*
 * Walks the IO variable names from the custom global variable getter, fetches each global variable
 * by name, and adds to the Modbus slave repository only those whose DataBlock is recognised as a
 * Modbus slave address.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusSlaveVarLoader : IModbusSlaveVarLoader
    {
        private readonly ICustomGlobalVariableGetter _customGlobalVariableGetter;
        private readonly IGlobalVariableGetter _globalVariableGetter;
        private readonly IModbusSlaveVariableRepository _modbusSlaveVariableRepository;

        public ModbusSlaveVarLoader(ICustomGlobalVariableGetter customGlobalVariableGetter, IGlobalVariableGetter globalVariableGetter, IModbusSlaveVariableRepository modbusSlaveVariableRepository)
        {
            _customGlobalVariableGetter = customGlobalVariableGetter ?? throw new ArgumentNullException();
            _globalVariableGetter = globalVariableGetter ?? throw new ArgumentNullException();
            _modbusSlaveVariableRepository = modbusSlaveVariableRepository ?? throw new ArgumentNullException();
        }

        public void LoadVariablesFromGlobalVariables()
        {
            var ioVarNames = _customGlobalVariableGetter.GetIoVariableNames();
            foreach (var varName in ioVarNames)
            {
                PlcVar globalVar = _globalVariableGetter.GetGlobalVariable(varName);
                // Variables whose DataBlock is not a Modbus slave address are skipped without any
                // message. A null result from GetGlobalVariable is not guarded here.
                if (ModbusSlaveVarAddressHelper.IsModbusSlaveVariableAddress(globalVar.DataBlock))
                    _modbusSlaveVariableRepository.Add(globalVar);
            }
        }
    }
}
