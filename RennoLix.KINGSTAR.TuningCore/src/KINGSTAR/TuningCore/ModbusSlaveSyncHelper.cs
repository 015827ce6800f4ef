using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Helper class to update plc globals who has value in ModbusSlaveData when control box is opened.
    /// </summary>
    public class ModbusSlaveSyncHelper : IModbusSlaveSyncHelper
    {
        private readonly ICustomGlobalVariableGetter _customGlobalVariableGetter;
        private readonly IGlobalVariableManager        _globalVariableManager;
        private readonly IModbusSlaveVariableRepository _repository;

        public ModbusSlaveSyncHelper(ICustomGlobalVariableGetter customGlobalVariableGetter,
                    IGlobalVariableManager globalVariableManager, IModbusSlaveVariableRepository modbusSlaveVariableRepository)
        {
            _customGlobalVariableGetter = customGlobalVariableGetter;
            _globalVariableManager = globalVariableManager;
            _repository = modbusSlaveVariableRepository;
        }

        /// <summary>
        /// Firstly, delete each globals which can not find corresponed ModbusSlaveData,
        /// Secondly, update global when ModbusSlaveData has value changed.
        /// Remained ModbusSlaveDatas will be added into plcs.
        /// </summary>
        public void Sync()
        {
            // Keyed by data block address; Add throws if two configured variables share one
            // address.
            var modbusSlaveVariablesDic = new Dictionary<string, IModbusSlaveVar>();
            foreach (var modbusSlaveVariable in _repository.Variables)
                modbusSlaveVariablesDic.Add(modbusSlaveVariable.Address, modbusSlaveVariable);

            var globalNames = _customGlobalVariableGetter.GetIoVariableNames();

            foreach (var name in globalNames)
            {
                var plcVar = _globalVariableManager.GetGlobalVariable(name);
                var globalAddress = plcVar.DataBlock;

                // Globals outside the slave blocks are skipped, so this sync never touches other
                // globals.
                if (!ModbusSlaveVarAddressHelper.IsModbusSlaveVariableAddress(globalAddress))
                    continue;

                // A global at an address with no configured variable is deleted.
                if (!modbusSlaveVariablesDic.ContainsKey(globalAddress))
                {
                    _globalVariableManager.DeleteGlobalObject(plcVar.Name);
                    continue;
                }

                var slaveVar = modbusSlaveVariablesDic[globalAddress];
                applyNameChang(plcVar, slaveVar);
                revertSizeInfoChange(plcVar, slaveVar);
                // Removing matched entries leaves only the variables that have no global yet.
                modbusSlaveVariablesDic.Remove(globalAddress);
            }

            // Modbus slave vars in remainedValues are newly made in ModbusSlaveControl wihtout corresponed PLC variables,
            // So if control box is created with these values exist, these should be added into PLC.
            foreach (var item in modbusSlaveVariablesDic)
            {
                // A global that already uses the name at the same address is removed first, so the
                // add does not clash on the name. One at another address is kept and nothing is added.
                var existingGlobal = _globalVariableManager.GetGlobalVariable(item.Value.Name);
                if (existingGlobal != null)
                {
                    if (existingGlobal.DataBlock != item.Value.Address)
                        continue;
                    _globalVariableManager.DeleteGlobalObject(item.Value.Name);
                }

                RennoToModbusSlaveVarChangeHandler.AddGlobalVariable(item.Value, _globalVariableManager);
            }

            // Refresh is called once, after all deletes and adds are done.
            _globalVariableManager.RefreshGlobalVariables();
        }

        /// <summary>
        /// Type or array size cannot be edited on a live global, so any difference deletes the
        /// global and adds it again from the slave variable.
        /// </summary>
        private void revertSizeInfoChange(PlcVar plcVar, IModbusSlaveVar slaveVar)
        {
            if (plcVar.GetIecType().Value == slaveVar.Type && !arrayInfoDifferent(plcVar, slaveVar))
                return;

            _globalVariableManager.DeleteGlobalObject(plcVar.Name);
            RennoToModbusSlaveVarChangeHandler.AddGlobalVariable(slaveVar, _globalVariableManager);
        }

        /// <summary>
        /// The global's name wins here. The slave variable takes the global's name, not the other
        /// way round.
        /// </summary>
        private void applyNameChang(PlcVar plcVar, IModbusSlaveVar slaveVar)
        {
            if (plcVar.Name != slaveVar.Name)
                slaveVar.Name = plcVar.Name;
        }

        private static bool arrayInfoDifferent(PlcVar plcVar, IModbusSlaveVar slaveVar)
        {
            // A global without an array size matches a scalar slave variable. Any other case is
            // decided by comparing all three dimension sizes.
            if (!plcVar.ArraySize.HasValue && slaveVar.ArrayInfo.IsScalar)
                return false;

            var plcArrayInfo = new PlcArrayInfo(plcVar.Dims);
            return plcArrayInfo.Dimension1Size != slaveVar.ArrayInfo.Dimension1Size ||
                    plcArrayInfo.Dimension2Size != slaveVar.ArrayInfo.Dimension2Size ||
                    plcArrayInfo.Dimension3Size != slaveVar.ArrayInfo.Dimension3Size;
        }
    }
}
