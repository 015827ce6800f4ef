/*
 * Holds the Modbus slave variables behind a read-only observable view and creates them either from
 * user dialogs or from existing PLC variables. It builds its own chain of address helpers: the
 * used-address getter reads back from this repository, the new-address getter and bit-space
 * checker read from that getter, and the space validator wraps the checker. The checker and
 * validator are handed to each variable it creates. Sorting replaces the underlying collection and
 * raises PropertyChanged for Variables, so collection listeners must attach again to the new view.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusSlaveVariableRepository : PropertyChangedBase, IModbusSlaveVariableRepository
    {
        private readonly IVariableNameValidator _variableNameValidator;
        private readonly IDispatcherInvoker _dispatcherInvoker;
        private readonly IBlockSelectionDialgueService _blockSelectionDialgueService;
        private readonly IModbusSlaveVarDialogueServices _modbusSlaveVarDialogueServices;

        private readonly ModbusUsedAddressGetter _usedAddressGetter;
        private readonly NewModbusVarAddressGetter _newAddressGetter;
        private readonly ModbusBitSpaceChecker _spaceGetter;
        private readonly ModbusSpaceValidator _spaceValidator;

        /// <summary>
        /// Passed to the block dialog as the preselection, so the next Add opens on the block
        /// chosen last time.
        /// </summary>
        private ModbusBlock _selectedBlock; //should only alter in Add(). to remember the previously selected block

        /// <summary>
        /// The read-only view wraps this instance, so adds and removes show through it until
        /// sorting swaps both the collection and the view.
        /// </summary>
        private ObservableCollection<IModbusSlaveVar> _variables = new ObservableCollection<IModbusSlaveVar>();
        private ReadOnlyObservableCollection<IModbusSlaveVar> _roVariables;
        public ReadOnlyObservableCollection<IModbusSlaveVar> Variables
        {
            get { return _roVariables; }
            private set
            {
                if (Object.Equals(_roVariables, value))
                    return;

                _roVariables = value;
                RaisePropertyChanged(nameof(Variables));
            }
        }

        public ModbusSlaveVariableRepository(IVariableNameValidator variableNameValidator, IDispatcherInvoker dispatcherInvoker, IBlockSelectionDialgueService blockSelectionDialgueService, IModbusSlaveVarDialogueServices modbusSlaveVarDialogueServices)
        {
            _variableNameValidator = variableNameValidator ?? throw new ArgumentNullException();
            _dispatcherInvoker = dispatcherInvoker ?? throw new ArgumentNullException();
            _blockSelectionDialgueService = blockSelectionDialgueService ?? throw new ArgumentNullException();
            _modbusSlaveVarDialogueServices = modbusSlaveVarDialogueServices ?? throw new ArgumentNullException();

            Variables = new ReadOnlyObservableCollection<IModbusSlaveVar>(_variables);

            // The helpers are given this repository before construction finishes, so they must not
            // read Variables until later; they query it on each call.
            _usedAddressGetter = new ModbusUsedAddressGetter(this);
            _newAddressGetter = new NewModbusVarAddressGetter(_usedAddressGetter);
            _spaceGetter = new ModbusBitSpaceChecker(_usedAddressGetter);
            _spaceValidator = new ModbusSpaceValidator(_spaceGetter);
        }

        /// <summary>
        /// An empty property name leaves the order unchanged. Sorting builds a new collection, so
        /// subscribers of the old view see no further changes.
        /// </summary>
        public void SortVariables(SortDescription sortDesc)
        {
            if (!String.IsNullOrEmpty(sortDesc.PropertyName))
            {
                if (sortDesc.Direction == ListSortDirection.Ascending)
                    _variables = new ObservableCollection<IModbusSlaveVar>(_variables.OrderBy((a) => getProperyValue(a, sortDesc.PropertyName)));
                else
                    _variables = new ObservableCollection<IModbusSlaveVar>(_variables.OrderByDescending((a) => getProperyValue(a, sortDesc.PropertyName)));

                Variables = new ReadOnlyObservableCollection<IModbusSlaveVar>(_variables);
            }
        }

        /// <summary>
        /// Returns false when the dialog is cancelled, or when the chosen block has no free
        /// address, in which case a block-full message is shown first. The new variable starts with
        /// a null name, and adding it raises CollectionChanged.
        /// </summary>
        public bool Add()
        {
            var blockNullable = _blockSelectionDialgueService.ShowDialogue(_selectedBlock);
            if (blockNullable == null)
                return false;
            _selectedBlock = (ModbusBlock)blockNullable;

            var address = _newAddressGetter.GetAddressForNewVar(_selectedBlock);
            if (address == null)
            {
                _modbusSlaveVarDialogueServices.MessageBoxService.ShowDialogue(KsLanguage.LAN.BLOCK_FULL);
                return false;
            }

            ModbusSlaveVar slaveVar = new ModbusSlaveVar(null, _selectedBlock, (int)address, _variableNameValidator, _spaceGetter, _spaceValidator, _dispatcherInvoker, _modbusSlaveVarDialogueServices);

            _variables.Add(slaveVar);
            return true;
        }

        /// <summary>
        /// Block and Modbus address are parsed from the PLC variable's DataBlock, then its type and
        /// dimensions are copied. No free-space check runs here, so loaded variables keep their
        /// existing addresses.
        /// </summary>
        public void Add(PlcVar plcVar)
        {
            var modbusSlaveVar = new ModbusSlaveVar(plcVar.Name, ModbusSlaveVarAddressHelper.GetBlock(plcVar.DataBlock), ModbusSlaveVarAddressHelper.GetModbusAddress(plcVar.DataBlock), _variableNameValidator, _spaceGetter, _spaceValidator, _dispatcherInvoker, _modbusSlaveVarDialogueServices);
            modbusSlaveVar.Type = (IEC_Type)plcVar.GetIecType();
            modbusSlaveVar.ArrayInfo = new PlcArrayInfo(plcVar.Dims);
            _variables.Add(modbusSlaveVar);
        }

        public void Delete(IModbusSlaveVar variable)
        {
            _variables.Remove(variable);
        }

        /// <summary>
        /// Any other name reports an error in debug or unit test runs and returns the constant 1.
        /// Every item then gets the same key, and OrderBy keeps the current order.
        /// </summary>
        private object getProperyValue(IModbusSlaveVar target, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IModbusSlaveVar.Name):
                    return target.Name;
                case nameof(IModbusSlaveVar.TypeInput):
                    return target.TypeInput;
                case nameof(IModbusSlaveVar.Block):
                    return target.Block;
                case nameof(IModbusSlaveVar.ModbusAddress):
                    return target.ModbusAddress;
            }

            KDebugger.ShowErrorIfDebugOrUnitTest("ModbusSlaveVariableRepository.GetProperyValue failed");
            return 1;
        }

        /// <summary>
        /// The query is lazy over the live view, so each enumeration sees the current variables.
        /// </summary>
        public IEnumerable<IModbusSlaveVar> GetBlockVariablesForBlock(ModbusBlock block)
        {
            return Variables.Where(a => a.Block == block);
        }
        
        /// <summary>
        /// ObservableCollection raises a Reset action here rather than one Remove per item.
        /// </summary>
        public void Clear()
        {
            _variables.Clear();
        }
    }
}
