/*
 * Edits one Modbus slave variable as a view model: block, Modbus address, name, IEC type and array
 * dimensions, from which the data block address and bit size are derived. Block, address, name and
 * type each pair a committed value with an input value bound to the editor. Setting a committed
 * value copies it into its input, while each input change re-runs that input's validation rule.
 * The *_doneEditing methods, run together by CancelEdit, commit each valid input or show a message
 * and restore the committed value. A block change commits at once when it fits; otherwise it is
 * refused or a dialogue asks for a new address.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusSlaveVar : ValidatableViewModel, IModbusSlaveVar
    {
        /// <summary>
        /// Inclusive limits for the 1-based Modbus address, checked by the ModbusAddressInput rule.
        /// </summary>
        public const int MODBUS_ADDRESS_MIN = 1;
        public const int MODBUS_ADDRESS_MAX = 10000;

        /// <summary>
        /// Prefix for generated names; setDefaultName appends 1, 2, 3 and so on until the name
        /// validator accepts one.
        /// </summary>
        private const string DEFAULT_NAME = "ModbusVariable";

        private readonly IVariableNameValidator       _variableNameValidator;
        private readonly IModbusBitSpaceChecker       _spaceChecker;
        private readonly IModbusSpaceValidator        _spaceValidator;
        private readonly IDispatcherInvoker           _dispatcherInvoker;
        private readonly IModbusSlaveVarDialogueServices _dialogueServices;

        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="name">If this is null value, the name will be set as a default value</param>
        /// <param name="modbusAddress"></param>
        /// <param name="variableNameValidator"></param>
        /// <param name="spaceChecker"></param>
        /// <param name="modbusSpaceValidator"></param>
        public ModbusSlaveVar(string name, ModbusBlock block, int modbusAddress, IVariableNameValidator variableNameValidator,
                                         IModbusBitSpaceChecker spaceChecker, IModbusSpaceValidator modbusSpaceValidator,
                                         IDispatcherInvoker dispatcherInvoker, IModbusSlaveVarDialogueServices modbusSlaveVarDialogueServices)
        {
            // Every service is required; a null one throws ArgumentNullException before any
            // property is set.
            _variableNameValidator = variableNameValidator ?? throw new System.ArgumentNullException();
            _spaceChecker = spaceChecker ?? throw new System.ArgumentNullException();
            _spaceValidator = modbusSpaceValidator ?? throw new System.ArgumentNullException();
            _dispatcherInvoker = dispatcherInvoker ?? throw new System.ArgumentNullException();
            _dialogueServices = modbusSlaveVarDialogueServices ?? throw new System.ArgumentNullException();

            Block = block;
            // Block's setter already wrote this value into the input field, so this assignment
            // finds it equal and returns without validating or opening dialogues.
            BlockInput = Block;

            ModbusAddress = modbusAddress;
            ModbusAddressInput = ModbusAddress.ToString();

            // Bit blocks B0 and B1 start as BOOL and the others as WORD; ArrayInfo is still the
            // default scalar, so BitSize equals one element.
            Type = IsBoolBlock ? IEC_Type.BOOL : IEC_Type.WORD;
            TypeInput = Type.ToString();

            // The rules must exist before setDefaultName runs, because its loop depends on the
            // NameInput rule's result.
            addValidationRules();

            // A null name gets a generated default; a given name is stored as the committed name
            // even if the NameInput rule then reports an error.
            if (name == null)
                setDefaultName();
            else
            {
                Name = name;
                NameInput = name;
            }
        }

        private void addValidationRules()
        {
            Validator.AddRule(nameof(ModbusAddressInput), () =>
            {
                // Text that yields no number, or a number outside 1 to 10000 with both ends
                // allowed, fails here before the space check runs.
                var result = RuleResultHelper.AssertBetween_andNotNull(ModbusAddressInputVal, MODBUS_ADDRESS_MIN, MODBUS_ADDRESS_MAX, IncludeLimit.MinAndMax);
                if (result.HasError())
                    return result;

                // The space validator then checks whether BitSize bits fit at the typed address in
                // the committed block, and also receives the space the variable holds now at its
                // committed address.
                var errorString = _spaceValidator.Validate(Block, ModbusAddressInputVal.Value, BitSize, new ModbusSpace(ModbusAddress, BitSize));
                if (!string.IsNullOrEmpty(errorString))
                    result.AddError(errorString);

                return result;
            });

            Validator.AddRule(nameof(NameInput), () =>
            {
                return _variableNameValidator.ValidateNewName(NameInput, Name);
            });

            Validator.AddRule(nameof(TypeInput), () =>
            {
                var result = new RuleResult();

                if (string.IsNullOrEmpty(TypeInput))
                {
                    result.AddError(LAN.VALUE_EMPTY_OR_UNACCEPTABLE);
                    return result;
                }

                // Supported types whose element bit size is above AcceptableTypeSizeLimit are
                // refused with a space error before the support check. For example, with a limit
                // of 16, any supported type wider than 16 bits is rejected. The input is
                // uppercased, so lower-case type names also match.
                var cantBeAccepted = IEC_Type_Helper.GetSupportedIoType().Where(a => IEC_Type_Helper.GetBitSize(a).Value > AcceptableTypeSizeLimit).
                                                                           Select(a => a.ToString());
                if (cantBeAccepted.Contains(TypeInput.ToUpper()))
                {
                    result.AddError(LAN.NOT_ENOUCH_SPACE);
                    return result;
                }

                var acceptableInputs = IEC_Type_Helper.GetSupportedIoType().Select(a => a.ToString());
                if (acceptableInputs.Contains(TypeInput.ToUpper()))
                    return result;

                result.AddError(LAN.NOT_SUPPORTED_TYPE);
                return result;
            });

            Validator.AddRule(nameof(BlockInput), () =>
            {
                // Choosing the committed block again is always valid; any other block is checked
                // for room for BitSize bits at the current address.
                if (BlockInput == Block)
                    return new RuleResult();

                var errMessage = _spaceValidator.Validate(BlockInput, ModbusAddress, BitSize);
                if (!string.IsNullOrEmpty(errMessage))
                {
                    var result = new RuleResult();
                    result.AddError(errMessage);
                    return result;
                }

                return new RuleResult();
            });
        }

        private void setDefaultName()
        {
            // The first check runs on NameInput as it stands. Each failure tries the next numbered
            // default name. After more than 100000 tries, the loop calls
            // KDebugger.ThrowExceptionIfDebugOrUnitTest and stops.
            Validator.Validate(nameof(NameInput));

            //set name default case there is no valid name
            var i = 0;
            while (HasError(nameof(NameInput)))
            {
                i++;
                NameInput = string.Format("{0}{1}", DEFAULT_NAME, i);
                if (i > 100000)
                {
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
                }
            }

            // Name is set only after the loop, so the committed name is the first accepted
            // default, or the last one tried if the loop stopped early.
            Name = NameInput;
        }

        public bool IsBoolBlock
        {
            // Only B0 and B1 count as bit blocks; being one forces the type to BOOL in the Block
            // setter.
            get { return (Block == ModbusBlock.B0 || Block == ModbusBlock.B1); }
        }

        public string Address
        {
            // Built from the committed block and address, so it changes only after an edit is
            // committed.
            get { return ModbusSlaveVarAddressHelper.GetDataBlockAddress(Block, ModbusAddress); }
        }

        private PlcArrayInfo _plcArrayInfo = new PlcArrayInfo();
        public PlcArrayInfo ArrayInfo
        {
            get { return _plcArrayInfo; }
            set
            {
                // PlcArrayInfo does not override Equals, so this compares references and any new
                // instance counts as a change.
                if (object.Equals(_plcArrayInfo, value))
                    return;

                _plcArrayInfo = value;
                // BitSize, the acceptable type size and both commands depend on the array shape,
                // so each is re-raised.
                RaisePropertyChanged(nameof(BitSize));
                RaisePropertyChanged(nameof(ArrayInfoEditCommnad));
                RaisePropertyChanged(nameof(AcceptableTypeSizeLimit));
                RaisePropertyChanged(nameof(SelectIoVarTypeCommand));

                RaisePropertyChanged(nameof(ArrayInfo));
            }
        }

        public int BitSize
        {
            // For example, a 2 by 5 array of a 16-bit type gives 10 * 16 = 160 bits; a scalar
            // counts as one element.
            get { return ArrayInfo.ElementCount * Type.GetBitSize().Value; }
        }

        public static IEnumerable<BindingItem> BlockValues
        {
            // Lists every ModbusBlock value as a binding item for a block choice list.
            get { return Enum.GetValues(typeof(ModbusBlock)).Cast<ModbusBlock>().Select(a => a.ToBindingItem()); }
        }

        private int _modbusAddress;
        public int ModbusAddress
        {
            get { return _modbusAddress; }
            set
            {
                if (_modbusAddress == value)
                    return;

                _modbusAddress = value;
                RaisePropertyChanged(nameof(Address));
                RaisePropertyChanged(nameof(ArrayInfoEditCommnad));
                RaisePropertyChanged(nameof(AcceptableTypeSizeLimit));
                RaisePropertyChanged(nameof(SelectIoVarTypeCommand));

                RaisePropertyChanged(nameof(ModbusAddress));

                // Copying into the input keeps the editor showing the committed address, and the
                // input setter re-runs the address rule.
                ModbusAddressInput = value.ToString();
            }
        }

        private string _modbusAddressInput;
        public string ModbusAddressInput
        {
            get { return _modbusAddressInput; }
            set
            {
                if (string.Equals(_modbusAddressInput, value, StringComparison.Ordinal))
                    return;

                _modbusAddressInput = value;
                RaisePropertyChanged(nameof(ModbusAddressInputVal));
                RaisePropertyChanged(nameof(ModbusAddressInput));

                Validator.ValidateCaller(nameof(ModbusAddressInput));
            }
        }

        private int? ModbusAddressInputVal
        {
            // Parsed from the input text on every read. The address rule fails on a null result,
            // which is why ModbusAddress_doneEditing reads .Value only once the rule is valid.
            get { return ModbusAddressInput.ToInt(); }
        }

        private void ModbusAddress_doneEditing()
        {
            if (Validator.GetResult(nameof(ModbusAddressInput)).IsValid)
            {
                ModbusAddress = ModbusAddressInputVal.Value;
                return;
            }

            // Invalid input is reported, then the text is reset to the committed address and
            // validated again, so the rule's result matches the restored text.
            _dialogueServices.MessageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
            ModbusAddressInput = ModbusAddress.ToString();
            Validator.Validate(nameof(ModbusAddressInput));
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                RaisePropertyChanged(nameof(Name));

                // Keeps the editor text in step with the committed name.
                NameInput = value;
            }
        }

        private string _nameInput;
        public string NameInput
        {
            get { return _nameInput; }
            set
            {
                if (string.Equals(_nameInput, value, StringComparison.Ordinal))
                    return;

                _nameInput = value;
                RaisePropertyChanged(nameof(NameInput));
                Validator.ValidateCaller(nameof(NameInput));
            }
        }

        private string _nameBeforeEditing;
        private void Name_doneEditing()
        {
            if (Validator.GetResult(nameof(NameInput)).IsValid)
            {
                Name = NameInput;
                // NameChanged fires only when BeginEdit recorded a name and the committed name
                // differs from it; editing "Var1" to "Var2" raises (Var1, Var2).
                if (_nameBeforeEditing != null && _nameBeforeEditing != Name)
                    RasieNameChangedEvent(_nameBeforeEditing, Name);
                return;
            }

            _dialogueServices.MessageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
            NameInput = Name;
            Validator.Validate(nameof(NameInput));
        }

        private IEC_Type _type;
        public IEC_Type Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                    return;

                _type = value;
                RaisePropertyChanged(nameof(BitSize));
                RaisePropertyChanged(nameof(ArrayInfoEditCommnad));
                RaisePropertyChanged(nameof(AcceptableTypeSizeLimit));
                RaisePropertyChanged(nameof(SelectIoVarTypeCommand));

                RaisePropertyChanged(nameof(Type));

                TypeInput = value.ToString();
            }
        }

        private string _typeInput;
        public string TypeInput
        {
            get { return _typeInput; }
            set
            {
                if (string.Equals(_typeInput, value, StringComparison.Ordinal))
                    return;

                _typeInput = value;
                RaisePropertyChanged(nameof(TypeInputVal));
                RaisePropertyChanged(nameof(TypeInput));

                Validator.ValidateCaller(nameof(TypeInput));
            }
        }

        private IEC_Type? TypeInputVal
        {
            get
            {
                // The text is uppercased before parsing, so "word" parses as WORD; text that does
                // not parse, or null, yields null.
                if (Enum.TryParse<IEC_Type>(TypeInput?.ToUpper(), out IEC_Type type))
                    return type;

                return null;
            }
        }

        private void Type_doneEditing()
        {
            if (Validator.GetResult(nameof(TypeInput)).IsValid)
            {
                Type = TypeInputVal.Value;
                // Needed when the parsed type equals the current one: the Type setter then returns
                // early and would not normalise spellings such as "word" to "WORD".
                TypeInput = Type.ToString();
                return;
            }

            _dialogueServices.MessageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
            TypeInput = Type.ToString();
            Validator.Validate(nameof(TypeInput));
        }

        public void BeginEdit()
        {
            // Records the name at the start of an edit, so Name_doneEditing can tell whether to
            // raise NameChanged.
            _nameBeforeEditing = Name;
        }

        public void EndEdit()
        {
        }

        public void CancelEdit()
        {
            // Each pending input is committed if valid or reset to its committed value, in the
            // order address, name, type.
            ModbusAddress_doneEditing();
            Name_doneEditing();
            Type_doneEditing();
        }

        /// <summary>
        /// ModbusBlock is contained in Data block address.
        /// which starts with "%QB30" ex)%QB300.50.
        /// </summary>
        private ModbusBlock _block;
        public ModbusBlock Block
        {
            get { return _block; }
            set
            {
                if (_block == value)
                    return;

                _block = value;
                RaisePropertyChanged(nameof(IsBoolBlock));

                RaisePropertyChanged(nameof(Address));

                RaisePropertyChanged(nameof(BlockBindingItem));

                RaisePropertyChanged(nameof(ArrayInfoEditCommnad));
                RaisePropertyChanged(nameof(AcceptableTypeSizeLimit));
                RaisePropertyChanged(nameof(SelectIoVarTypeCommand));

                RaisePropertyChanged(nameof(Block));

                // Writes the input field directly, skipping BlockInput's setter, so committing a
                // block runs no validation or dialogue.
                _blockInput = value;

                // Moving to a bit block forces BOOL, which through the Type setter also updates
                // TypeInput and BitSize.
                if (IsBoolBlock && Type != IEC_Type.BOOL)
                    Type = IEC_Type.BOOL;
            }
        }

        private ModbusBlock _blockInput;
        public ModbusBlock BlockInput
        {
            get { return _blockInput; }
            set
            {
                if (_blockInput == value)
                    return;

                _blockInput = value;
                RaisePropertyChanged(nameof(BlockInputBindingItem));
                RaisePropertyChanged(nameof(BlockInput));

                // A block with room at the current address is committed at once.
                if (Validator.Validate(nameof(BlockInput)).IsValid)
                {
                    Block = BlockInput;
                    return;
                }

                // A full block is refused. A message is shown and the input is put back to the
                // committed block. The change is notified now and again through the dispatcher, so
                // the bound list also receives the restored value after this set returns.
                if (_spaceChecker.IsFull(BlockInput))
                {
                    _dialogueServices.MessageBoxService.ShowDialogue(LAN.BLOCK_FULL);

                    _blockInput = Block;
                    RaisePropertyChanged(nameof(BlockInputBindingItem));
                    RaisePropertyChanged(nameof(BlockInput));
                    _dispatcherInvoker.InvokeAsync(() => RaisePropertyChanged(nameof(BlockInputBindingItem)));

                    Validator.Validate(nameof(BlockInput));
                    return;
                }

                // Reached when the block is not full but the current address does not fit there.
                askToChangeAddressOrRevertBlock();
            }
        }

        private void askToChangeAddressOrRevertBlock()
        {
            // The dialogue receives the target block, current address, bit size and space
            // validator, and returns the chosen address, or null when declined.
            var newAddress = _dialogueServices.AddressEditingForBlockChangedDialogueService.ShowDialogue(
                                                                BlockInput, ModbusAddress, BitSize, _spaceValidator);

            if (newAddress != null)
            {
                // Accepting commits the new block and then the new address. Declining puts the
                // input back to the committed block and notifies the list through the dispatcher.
                Block = BlockInput;
                ModbusAddress = newAddress.Value;
            }
            else
            {
                _blockInput = Block;
                _dispatcherInvoker.InvokeAsync(() => RaisePropertyChanged(nameof(BlockInputBindingItem)));
            }

            // Validating again updates the block rule's result for whichever block now stands as
            // the input.
            Validator.Validate(nameof(BlockInput));
        }

        public BindingItem BlockBindingItem
        {
            get { return Block.ToBindingItem(); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(BlockBindingItem, value))
                    return;

                // Translates a list item back to the enum by casting value.Value; this commits
                // directly, without the checks BlockInput runs.
                Block = ((ModbusBlock)value.Value);
                RaisePropertyChanged(nameof(BlockBindingItem));
            }
        }

        public BindingItem BlockInputBindingItem
        {
            get { return BlockInput.ToBindingItem(); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(BlockInputBindingItem, value))
                    return;

                // Going through BlockInput routes a list choice through the validation and
                // dialogues above.
                BlockInput = ((ModbusBlock)value.Value);
                RaisePropertyChanged(nameof(BlockInputBindingItem));
            }
        }

        private RelayCommand _selectIoVarTypeCommand;
        public RelayCommand SelectIoVarTypeCommand
        {
            get
            {
                //if input type has been unavailable by above AcceptableTypeSize, for example max bit space is 2
                //if someone inputs size of ArrayInfo like Byte[10] and Int16, Byte[2] should be selected and Int16 can not be selectable.
                return _selectIoVarTypeCommand ?? (_selectIoVarTypeCommand = new RelayCommand(() =>
                {
                    // The dialogue is limited to types fitting AcceptableTypeSizeLimit. Its choice
                    // goes only into TypeInput, so Type changes later through Type_doneEditing.
                    var selected = _dialogueServices.IoVarTypeSelectorService.ShowDialogue(AcceptableTypeSizeLimit);

                    if (!string.IsNullOrEmpty(selected))
                    {
                        TypeInput = selected;
                        Messenger.Default.Send(new ModbusVarTypeSelected());
                    }
                }));
            }
        }

        private RelayCommand _arrayInfoEditCommand;
        public RelayCommand ArrayInfoEditCommnad
        {
            get
            {
                return _arrayInfoEditCommand ?? (_arrayInfoEditCommand = new RelayCommand(() =>
                {
                    // The editor gets the current shape, the free bit space and the element bit
                    // size, and its return value replaces ArrayInfo.
                    ArrayInfo = _dialogueServices.ArrayInfoEditorService.ShowDialogue(ArrayInfo, getBitSpaceForCurrentAddress(), Type.GetBitSize().Value);
                    Messenger.Default.Send(new ModbusArraySizeConfigured());
                }));
            }
        }

        /// <summary>
        /// Integer division of the free bits by the element count; for example, 32 free bits over
        /// 10 elements allows types of at most 3 bits.
        /// </summary>
        private int AcceptableTypeSizeLimit => getBitSpaceForCurrentAddress() / ArrayInfo.ElementCount;

        private int getBitSpaceForCurrentAddress()
        {
            // Passes the block and address together with the space the variable holds now, built
            // from the committed address and BitSize.
            return _spaceChecker.CheckBitSpace(Block, ModbusAddress, new ModbusSpace(ModbusAddress, BitSize));
        }

        public event NameChangedEventHandler NameChanged;
        private void RasieNameChangedEvent(string oldName, string newName)
        {
            // Passes this instance with the old and new names; nothing happens when no handler is
            // attached.
            NameChanged?.Invoke(this, oldName, newName);
        }
    }
}
