/*
 * Models one I/O variable as an editable grid row: the committed name, type, offsets, description
 * and address, plus a parallel set of *Input strings that the user edits and that the validation
 * rules check. The address string is split into a byte offset and an optional bit offset, and BOOL
 * variables keep one flat bit offset instead of a byte offset. Pending edits are committed in
 * CancelEdit. It runs the per-field done-editing steps in a fixed order, normalises the offsets to
 * the type, recomputes the bit range and rebuilds the address. Committed values are written to the
 * global PLC variable that AlFramework finds by VarName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Inclusive start and end bit positions, counted from bit 0 of byte 0. ToString formats them
    /// as "Start - End", the text that IoVar stores in BitRange.
    /// </summary>
    public struct BitRangeData
    {
        public int Start { get; set; }
        public int End { get; set; }

        public override string ToString()
        {
            return $"{Start} - {End}";
        }
    }

    /// <summary>
    /// Empty message type sent through the default Messenger after the type-selection dialog sets a
    /// new VarTypeInput. Only its type carries information.
    /// </summary>
    public class IoVarTypeSelected
    {
    }

    /// <summary>
    /// Editable row for one I/O variable. It implements IEditableObject, but the commit logic lives
    /// in CancelEdit, while BeginEdit and EndEdit do nothing.
    /// </summary>
    public class IoVar : ValidatableViewModel, IEditableObject
    {
        private readonly IVariableNameValidator _variableNameValidator;
        private readonly IIoVarTypeSelectorService _ioVarTypeSelectorService;
        private readonly IKMessageBoxService _messageBoxService;
        private readonly AlFramework _alframework;

        /// <summary>
        /// Copies each committed value into its *Input field so an edit starts from the current
        /// state, then splits Address into offsets and registers the validation rules. Address must
        /// contain one or two dots, otherwise GetByteOffset throws NotSupportedException.
        /// </summary>
        public IoVar(string name,
            string type,
            Nullable<int> arrayLenght,
            string bitRange,
            string desc,
            string address,
            string group,
            IVariableNameValidator variableNameValidator,
            IIoVarTypeSelectorService ioVarTypeSelectorService,
            IKMessageBoxService messageBoxService,
            AlFramework alFramework)
        {
            VarName = name;
            VarNameInput = VarName;
            VarType = type;
            VarTypeInput = VarType;
            ArrayLength = arrayLenght;
            BitRange = bitRange;
            Description = desc;
            DescriptionInput = Description;
            Address = address;

            _variableNameValidator = variableNameValidator;
            _ioVarTypeSelectorService = ioVarTypeSelectorService;
            _messageBoxService = messageBoxService;
            _alframework = alFramework;

            var byteOffset = GetByteOffset(Address);
            var bitOffset = GetBitOffset(Address);

            // A BOOL keeps only a flat bit offset. For "%IB3.4.2" the byte offset 4 and bit 2
            // become BitOffset 4*8+2 = 34 with ByteOffset null. With a one-dot address the missing
            // bit counts as 0.
            if (IsBoolType)
            {
                ByteOffset = null;
                BitOffset = byteOffset * 8 + bitOffset.GetValueOrDefault();
            }
            else
            {
                ByteOffset = byteOffset;
                BitOffset = bitOffset;
            }

            // Nullable<int>.ToString gives an empty string for a null offset, so the unused offset
            // starts out empty in its input.
            ByteOffsetInput = ByteOffset.ToString();
            BitOffsetInput = BitOffset?.ToString();

            Group = group;

            #region IoVar name and input value rules
            // The name validator receives both the edited name and the committed name.
            Validator.AddRule(nameof(VarNameInput),
                () => _variableNameValidator.ValidateNewName(VarNameInput, VarName));

            Validator.AddRule(nameof(VarTypeInput),
               () => RuleResultHelper.AssertNotNull(VarTypeInput));

            Validator.AddRule(nameof(VarTypeInput),
                () =>
                {
                    var result = new RuleResult();
                    // The input is upper-cased before it is matched against the names of the
                    // supported IO types, so the user may type the type in any case.
                    if (IEC_Type_Helper.GetSupportedIoType().Select(a => a.ToString()).Contains(VarTypeInput.ToUpper()))
                    {
                        return result;
                    }

                    result.AddError(LAN.NOT_SUPPORTED_TYPE);
                    return result;
                });

            // Which offset is required depends on IsBoolType, which is the committed VarType, not
            // VarTypeInput. A BOOL must leave the byte offset empty, and any other type needs a
            // byte offset of 0 or more.
            Validator.AddRule(nameof(ByteOffsetInput), () => IsBoolType ? RuleResultHelper.AssertIsNullOrEmpty(ByteOffsetInput) : 
            RuleResultHelper.AssertEqualOrLarger0(ByteOffsetInputVal));

            // This mirrors the byte rule: a BOOL needs a bit offset of 0 or more, and other types
            // must leave it empty.
            Validator.AddRule(nameof(BitOffsetInput), () => IsBoolType ?
            RuleResultHelper.AssertEqualOrLarger0(BitOffsetInputVal) :
            RuleResultHelper.AssertIsNullOrEmpty(BitOffsetInput));

            // The description length is capped by RennoToConst.MAX_VAR_DESC_LENGTH.
            Validator.AddRule(nameof(DescriptionInput),
               () => RuleResultHelper.AssertStringLength(DescriptionInput, RennoToConst.MAX_VAR_DESC_LENGTH));
            #endregion
        }

        /// <summary>
        /// Builds a row from an existing PLC variable. It computes BitRange from the type, array
        /// size and parsed offsets, then passes the range with ioLength to
        /// CompileValidator.ValidateRangeForIoVar.
        /// </summary>
        public IoVar(IPlcVar plcVar, uint ioLength, IVariableNameValidator variableNameValidator, IIoVarTypeSelectorService ioVarTypeSelectorService, IKMessageBoxService messageBoxService, AlFramework alFramework)
            : this(plcVar.Name, plcVar.Type, plcVar.ArraySize, "", plcVar.Description,
                  plcVar.DataBlock, plcVar.Group, variableNameValidator, ioVarTypeSelectorService, messageBoxService, alFramework)
        {
            var bitRange = GetBitRange(plcVar.Type, plcVar.ArraySize, ByteOffset, BitOffset);
            // No range exists for STRING, for type names that are not IEC_Type values, or for
            // types without a bit size.
            if (bitRange == null)
            {
                BitRange = "";
                return;
            }

            var validateRangeResult = CompileValidator.ValidateRangeForIoVar(bitRange.Value, ioLength);
            // A null result means the range passed. Otherwise the column shows the returned
            // message instead of the range.
            BitRange = validateRangeResult == null ? bitRange.ToString() : validateRangeResult.Value.Message;
        }

        /// <summary>
        /// Builds a row from a PLC variable with a bit-range text supplied by the caller; nothing
        /// is computed or checked.
        /// </summary>
        public IoVar(IPlcVar plcVar, string bitRange, IVariableNameValidator variableNameValidator, IIoVarTypeSelectorService ioVarTypeSelectorService, IKMessageBoxService messageBoxService, AlFramework alFramework)
            : this(plcVar.Name, plcVar.Type, plcVar.ArraySize, bitRange, plcVar.Description,
                  plcVar.DataBlock, plcVar.Group, variableNameValidator, ioVarTypeSelectorService, messageBoxService, alFramework)
        {
        }

        private string _varName;
        /// <summary>
        /// The committed name is the key for every AlFramework.GetGlobalVariable lookup in this
        /// class. Only code inside the class can change it, through SetVarName or the rename step.
        /// </summary>
        public string VarName
        {
            get { return _varName; }
            private set
            {
                if (string.Equals(_varName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _varName = value;
                RaisePropertyChanged("VarName");
            }
        }

        /// <summary>
        /// Sets the committed and edited name together, so no pending rename is left for CancelEdit
        /// to commit.
        /// </summary>
        public void SetVarName(string name)
        {
            VarName = name;
            VarNameInput = name;
        }

        private string _varType;
        /// <summary>
        /// IsBoolType is derived from this value, so its change is raised as well.
        /// </summary>
        public string VarType
        {
            get { return _varType; }
            set
            {
                if (string.Equals(_varType, value, StringComparison.Ordinal))
                {
                    return;
                }

                _varType = value;
                RaisePropertyChanged("IsBoolType");
                RaisePropertyChanged("VarType");
            }
        }

        /// <summary>
        /// Compares against BOOL regardless of case; a null type counts as not boolean.
        /// </summary>
        public bool IsBoolType
        {
            get
            {
                if (VarType == null) return false;
                return VarType.ToUpper() == IEC_Type.BOOL.ToString();
            }
        }

        private Nullable<int> _arrayLength;
        public Nullable<int> ArrayLength
        {
            get { return _arrayLength; }
            set
            {
                if (Nullable.Equals(_arrayLength, value))
                {
                    return;
                }

                _arrayLength = value;
                RaisePropertyChanged("ArrayColumnText");
                RaisePropertyChanged("IsArrayColumnVisible");
                RaisePropertyChanged("ArrayLength");
            }
        }

        /// <summary>
        /// A length of 0 shows LAN.NO. A null length passes the lifted != 0 test and shows an empty
        /// string.
        /// </summary>
        public string ArrayColumnText
        {
            get
            {
                if (ArrayLength != 0)
                {
                    return (ArrayLength).ToString();
                }
                else
                {
                    return LAN.NO;
                }
            }
        }

        private Nullable<int> _byteOffset;
        /// <summary>
        /// This is null for BOOL variables once normalised. The byte offset and bit range columns
        /// both follow it, so both visibility flags are raised.
        /// </summary>
        public Nullable<int> ByteOffset
        {
            get { return _byteOffset; }
            set
            {
                if (Nullable.Equals(_byteOffset, value))
                {
                    return;
                }

                _byteOffset = value;
                RaisePropertyChanged("IsByteOffsetColumnVisible");
                RaisePropertyChanged("IsBitRangeColumnVisible");
                RaisePropertyChanged("ByteOffset");
            }
        }

        private Nullable<int> _bitOffset;
        /// <summary>
        /// For a BOOL this is the flat bit number counted from byte 0, so it can exceed 7. For
        /// other types CancelEdit sets it to null.
        /// </summary>
        public Nullable<int> BitOffset
        {
            get { return _bitOffset; }
            set
            {
                if (Nullable.Equals(_bitOffset, value))
                {
                    return;
                }

                _bitOffset = value;
                RaisePropertyChanged("IsBitOffsetColumnVisible");
                RaisePropertyChanged("BitOffset");
            }
        }

        private string _bitRange;
        public string BitRange
        {
            get { return _bitRange; }
            set
            {
                if (string.Equals(_bitRange, value, StringComparison.Ordinal))
                {
                    return;
                }

                _bitRange = value;
                RaisePropertyChanged("BitRange");
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string _address;
        /// <summary>
        /// The address has the form built by GetDataBlock, e.g. "%IB3.4" or "%QB3.4.2".
        /// ModuleEtherCatIndex is read from it, so that change is raised too.
        /// </summary>
        public string Address
        {
            get { return _address; }
            private set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                _address = value;
                RaisePropertyChanged("ModuleEtherCatIndex");
                RaisePropertyChanged("Address");
            }
        }

        private string _group;
        public string Group
        {
            get { return _group; }
            set
            {
                if (string.Equals(_group, value, StringComparison.Ordinal))
                {
                    return;
                }

                _group = value;
                RaisePropertyChanged("Group");
            }
        }

        /// <summary>
        /// Re-parsed from Address on every read.
        /// </summary>
        public int ModuleEtherCatIndex => GetModuleEtherCatIndex(Address);

        /// <summary>
        /// Input or output is decided by the prefix alone; any other prefix gives null.
        /// </summary>
        public static IoType? GetIoType(string dataBlock)
        {
            if (dataBlock.StartsWith("%I"))
            {
                return IoType.Input;
            }
            else if (dataBlock.StartsWith("%Q"))
            {
                return IoType.Output;
            }
            return null;
        }

        /// <summary>
        /// The byte offset is the number after the first dot. It lies between the dots in
        /// "%IB3.4.2" and at the end in "%IB3.4", giving 4 in both cases. Any other dot count
        /// throws NotSupportedException, and a non-numeric part makes int.Parse throw.
        /// </summary>
        public static int GetByteOffset(string dataBlock)
        {
            int dotCount = dataBlock.Count(a => a == '.');
            if (dotCount == 2)
            {
                // The start is just after the first dot and the end just before the last dot, so
                // the substring covers exactly the digits between them.
                var firstDotIndex = dataBlock.IndexOf('.') + 1;
                var lastDotIndex = dataBlock.LastIndexOf('.') - 1;
                return int.Parse(dataBlock.Substring(firstDotIndex, lastDotIndex - firstDotIndex + 1));
            }
            else if (dotCount == 1)
            {
                return int.Parse(dataBlock.Substring(dataBlock.LastIndexOf('.') + 1));
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The bit offset is the number after the second dot, or null for a one-dot address. Other
        /// dot counts throw NotSupportedException.
        /// </summary>
        public static Nullable<int> GetBitOffset(string dataBlock)
        {
            int dotCount = dataBlock.Count(a => a == '.');
            if (dotCount == 2)
            {
                return int.Parse(dataBlock.Substring(dataBlock.LastIndexOf('.') + 1));
            }
            else if (dotCount == 1)
            {
                return null;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The index is the first run of digits up to the next dot, so "%IB3.4.2" gives 3. An
        /// address without any digit makes Substring(-1) throw.
        /// </summary>
        public static int GetModuleEtherCatIndex(string dataBlock)
        {
            const string NumberBuffer = "0123456789";
            var str = dataBlock.Substring(dataBlock.IndexOfAny(NumberBuffer.ToCharArray()));
            return int.Parse(new string(str.TakeWhile(a => a != '.').ToArray()));
        }

        /// <summary>
        /// The range starts at byteOffset*8 + bitOffset, with missing offsets counted as 0. It
        /// spans the type's bit size times the array size, and a null or 0 array size means one
        /// element. Example: a 16-bit type, array size 3, byte offset 2 and no bit offset give
        /// start 16 and end 16 + 48 - 1 = 63.
        /// </summary>
        public static BitRangeData? GetBitRange(string varType, Nullable<int> arraySize, Nullable<int> byteOffset, Nullable<int> bitOffset)
        {
            // This Enum.TryParse overload is case-sensitive, so a lower-case type name yields no
            // range.
            if (!Enum.TryParse(varType, out IEC_Type dataType) || dataType == IEC_Type.STRING)
            {
                return null;
            }

            var bitSize = IEC_Type_Helper.GetBitSize(dataType);
            if (bitSize == null)
            {
                return null;
            }

            var varBitSize = (arraySize == null || arraySize == 0) ? bitSize.Value : arraySize.Value * bitSize.Value;
            var byteOffsetVal = byteOffset == null ? 0 : byteOffset.Value;
            var bitOffsetVal = bitOffset == null ? 0 : bitOffset.Value;
            var bitRangeStart = byteOffsetVal * 8 + bitOffsetVal;
            var bitRangeEnd = bitRangeStart + varBitSize - 1;

            return new BitRangeData
            {
                Start = bitRangeStart,
                End = bitRangeEnd
            };
        }

        /// <summary>
        /// Reverses the constructor's split by folding a bit offset above 7 into bytes. Index 3,
        /// byte offset null and bit offset 34 for an input give "%IB3.4.2". A null bit offset gives
        /// the two-part form, e.g. "%QB3.0" for an output with no offsets.
        /// </summary>
        public static string GetDataBlock(int etherCatIndex, Nullable<int> byteOffset, Nullable<int> bitOffset, IoType ioType)
        {
            var iType = ioType == IoType.Input ? "I" : "Q";
            var byteOffsetVal = byteOffset == null ? 0 : byteOffset.Value;
            var bitOffsetVal = bitOffset;
            if (bitOffsetVal != null && bitOffsetVal > 7)
            {
                int val = bitOffsetVal.Value % 8;
                int byteExtra = bitOffsetVal.Value / 8;
                byteOffsetVal += byteExtra;
                bitOffsetVal = val;
            }

            var dataBlock = $"%{iType}B{etherCatIndex}.{byteOffsetVal}";
            if (bitOffsetVal != null)
            {
                dataBlock += $".{bitOffsetVal}";
            }
            return dataBlock;
        }

        /// <summary>
        /// The command is created on first access and cached. The dialog opens with null. A null or
        /// empty selection changes nothing; otherwise VarTypeInput's setter validates the new type
        /// and IoVarTypeSelected is broadcast.
        /// </summary>
        private GalaSoft.MvvmLight.Command.RelayCommand _selectIoVarTypeCommandCommand;
        public GalaSoft.MvvmLight.Command.RelayCommand SelectIoVarTypeCommand
            => _selectIoVarTypeCommandCommand ??
               (_selectIoVarTypeCommandCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
               {
                   var selected = _ioVarTypeSelectorService.ShowDialogue(null);
                   if (!string.IsNullOrEmpty(selected))
                   {
                       VarTypeInput = selected;
                       Messenger.Default.Send(new IoVarTypeSelected());
                   }
               }));

        private string _varNameInput;
        /// <summary>
        /// Each *Input setter runs Validator.ValidateCaller, so errors track the text as it is
        /// edited. The committed properties change only in CancelEdit.
        /// </summary>
        public string VarNameInput
        {
            get => _varNameInput;
            set
            {
                if (_varNameInput == value)
                {
                    return;
                }
                _varNameInput = value;
                Validator.ValidateCaller(nameof(VarNameInput));
            }
        }

        private string _varTypeInput;
        /// <summary>
        /// Raises PropertyChanged so that values set from code reach the view. These come from the
        /// selection command and from the upper-casing in VarType_doneEditing.
        /// </summary>
        public string VarTypeInput
        {
            get => _varTypeInput;
            set
            {
                if (_varTypeInput == value)
                {
                    return;
                }
                _varTypeInput = value;
                Validator.ValidateCaller(nameof(VarTypeInput));
                RaisePropertyChanged(nameof(VarTypeInput));
            }
        }

        private string _byteOffsetInput;
        public string ByteOffsetInput
        {
            get => _byteOffsetInput;
            set
            {
                if (_byteOffsetInput == value)
                {
                    return;
                }
                _byteOffsetInput = value;
                Validator.ValidateCaller(nameof(ByteOffsetInput));
            }
        }

        /// <summary>
        /// Parsed with ToInt on every read; the byte offset rule checks this value.
        /// </summary>
        public Nullable<int> ByteOffsetInputVal
            => ByteOffsetInput.ToInt();

        private string _bitOffsetInput;
        public string BitOffsetInput
        {
            get => _bitOffsetInput;
            set
            {
                if (_bitOffsetInput == value)
                {
                    return;
                }
                _bitOffsetInput = value;
                Validator.ValidateCaller(nameof(BitOffsetInput));
            }
        }

        /// <summary>
        /// Parsed with ToInt on every read; the bit offset rule checks this value.
        /// </summary>
        public Nullable<int> BitOffsetInputVal
            => BitOffsetInput.ToInt();

        private string _descInput;
        public string DescriptionInput
        {
            get => _descInput;
            set
            {
                if (_descInput == value)
                {
                    return;
                }
                _descInput = value;
                Validator.ValidateCaller(nameof(DescriptionInput));
            }
        }

        /// <summary>
        /// Nothing is saved here; the committed properties serve as the state that CancelEdit
        /// compares the inputs with.
        /// </summary>
        public void BeginEdit()
        {
        }

        /// <summary>
        /// Commits pending edits instead of discarding them. If VarName no longer finds a global
        /// variable, LAN.ERR_PLZ_PRESS_UPDATE_BTN is shown and every input is reset to its
        /// committed value instead.
        /// </summary>
        public void CancelEdit()
        {
            if (_alframework.GetGlobalVariable(VarName) == null)
            {
                _messageBoxService.ShowDialogue(LAN.ERR_PLZ_PRESS_UPDATE_BTN);
                VarNameInput = VarName;
                VarTypeInput = VarType;
                ByteOffsetInput = ByteOffset.ToString();
                BitOffsetInput = BitOffset.ToString();
                DescriptionInput = Description;
                return;
            }

            // The name goes first because the later steps look the PLC variable up by VarName,
            // which this step may change.
            VarName_doneEditing();
            ByteOffset_doneEditing();
            BitOffset_doneEditing();
            VarType_doneEditing();
            Description_doneEditing();

            // Normalises the offsets to the committed type. A BOOL keeps a bit offset (default 0)
            // and no byte offset; any other type keeps a byte offset (default 0) and no bit
            // offset. The emptied input keeps the unused offset's validation rule satisfied.
            if (IsBoolType)
            {
                if (BitOffset == null)
                {
                    BitOffset = 0;
                }
                ByteOffset = null;
                ByteOffsetInput = null;
            }
            else
            {
                if (ByteOffset == null)
                {
                    ByteOffset = 0;
                }
                BitOffset = null;
                BitOffsetInput = null;
            }
            // The range is computed from the normalised offsets, so it matches the address.
            BitRange = GetBitRange(VarType, ArrayLength, ByteOffset, BitOffset).ToString();
            // Rebuilds the address with the module index taken from the current address, so only
            // the offsets can change it.
            updateAddress(ModuleEtherCatIndex);
        }

        /// <summary>
        /// Commits a rename after a Yes/No/Cancel choice. Yes calls
        /// AlFramework.SaveAndRefactorVariableName. No renames only the global variable and enables
        /// saving. Cancel, or a cancel inside the refactoring, restores the input.
        /// </summary>
        private void VarName_doneEditing()
        {
            if (VarNameInput == VarName)
            {
                return;
            }

            if (Validator.GetResult(nameof(VarNameInput)).IsValid)
            {
                var result = _messageBoxService.ShowDialogue(
                    message: LAN.DO_U_WANT_TO_REFACTOR_VAR_NAME,
                    buttons: MessageBoxButton.YesNoCancel,
                    yesDesc: LAN.REFACTOR_AND_SAVE,
                    noDesc: LAN.ONLY_VAR_RENAMED,
                    cancelDesc: LAN.CANCEL_RENAME);

                if (result == MessageBoxResult.Yes)
                {
                    // get before refactoring
                    var elementPath = _alframework.HMIGetCurElementPath(ElementDef.tree1);
                    var selectedNodeName = _alframework.HMIGetCaption(ElementDef.tree1, elementPath);
                    var currentWindowName = _alframework.GetCurrentWindowName();

                    bool userCanceledOperation;
                    AlFramework.SaveAndRefactorVariableName(_alframework, VarName, VarNameInput, _messageBoxService, out userCanceledOperation);

                    if (userCanceledOperation)
                    {
                        VarNameInput = VarName;
                        return;
                    }

                    // refactoring use case
                    if (!string.IsNullOrEmpty(currentWindowName) && !string.IsNullOrEmpty(selectedNodeName))
                    {
                        // Reopens the window that was current before the refactoring, on the
                        // captured tree node.
                        _alframework.OpenWindowAsync(currentWindowName, selectedNodeName, "");
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    // VarName is set to the new name right after this, so later lookups in
                    // CancelEdit find the renamed variable.
                    _alframework.GetGlobalVariable(VarName).Name = VarNameInput;
                    _alframework.EnableSaveButton();
                }
                else
                {
                    VarNameInput = VarName;
                    return;
                }

                // rename use case
                VarName = VarNameInput;
                // Both the Yes and the No path reach this point.
                _alframework.RefreshGlobalVariables();
            }
            else
            {
                // On an invalid name the backing field is reset directly, skipping the setter's
                // ValidateCaller. The rule is then run once on the restored value. The other
                // done-editing steps handle invalid input the same way.
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                _varNameInput = VarName;
                Validator.Validate(nameof(VarNameInput));
            }
        }

        private void VarType_doneEditing()
        {
            if (VarTypeInput == VarType)
            {
                return;
            }

            if (Validator.GetResult(nameof(VarTypeInput)).IsValid)
            {
                // Stored upper-case so that VarType matches the IEC_Type names that GetBitRange
                // parses with a case-sensitive Enum.TryParse.
                VarTypeInput = VarTypeInput.ToUpper();
                // Written to the global variable looked up by the already committed VarName.
                _alframework.GetGlobalVariable(VarName).Type = VarTypeInput;
                _alframework.EnableSaveButton();
                VarType = VarTypeInput;
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                _varTypeInput = VarType;
                Validator.Validate(nameof(VarTypeInput));
            }
        }

        /// <summary>
        /// Offsets are kept only on the row here; they reach the PLC variable later through
        /// updateAddress. An input with no parsed value never takes the early return, so its rule
        /// decides whether it is accepted.
        /// </summary>
        private void ByteOffset_doneEditing()
        {
            if (ByteOffsetInputVal.HasValue && ByteOffsetInputVal == ByteOffset)
            {
                return;
            }

            if (Validator.GetResult(nameof(ByteOffsetInput)).IsValid)
            {
                // This may assign null; CancelEdit then normalises it for the committed type.
                ByteOffset = ByteOffsetInputVal;
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                _byteOffsetInput = ByteOffset.ToString();
                Validator.Validate(nameof(ByteOffsetInput));
            }
        }

        private void BitOffset_doneEditing()
        {
            // Same pattern as the byte offset: an input without a parsed value always goes through
            // the rule.
            if (BitOffsetInputVal.HasValue && BitOffsetInputVal == BitOffset)
            {
                return;
            }

            if (Validator.GetResult(nameof(BitOffsetInput)).IsValid)
            {
                BitOffset = BitOffsetInputVal;
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                _bitOffsetInput = BitOffset.ToString();
                Validator.Validate(nameof(BitOffsetInput));
            }
        }

        private void Description_doneEditing()
        {
            if (DescriptionInput == Description)
            {
                return;
            }

            if (Validator.GetResult(nameof(DescriptionInput)).IsValid)
            {
                Description = DescriptionInput;
                // Written to the PLC variable found by the possibly renamed VarName.
                _alframework.GetGlobalVariable(VarName).Description = Description;
                _alframework.EnableSaveButton();
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                _descInput = Description;
                Validator.Validate(nameof(DescriptionInput));
            }
        }

        public void EndEdit()
        {
        }

        /// <summary>
        /// IoVarManager calls this when the module's index changes. The offsets stay as they are
        /// and only the address is rewritten.
        /// </summary>
        public void UpdateModuleEthercatIndex(int index)
        {
            updateAddress(index);
        }

        /// <summary>
        /// Builds the address from the row's offsets and the given index, taking input or output
        /// from the current Address. It writes the address only when it differs from the PLC
        /// variable's DataBlock. Example: a BOOL output with index 5 and BitOffset 9 gives
        /// "%QB5.1.1".
        /// </summary>
        private void updateAddress(int moduleEthercatIndex)
        {
            var type = GetIoType(Address);
            var newAddress = GetDataBlock(moduleEthercatIndex, ByteOffset, BitOffset, type.Value);
            var plcVar = _alframework.GetGlobalVariable(VarName);
            // When the PLC variable already holds the same text, Address is left as it is.
            if (newAddress == plcVar.DataBlock)
            {
                return;
            }

            plcVar.DataBlock = newAddress;
            Address = newAddress;
        }

        /// <summary>
        /// A null ArrayLength compares as false, so the column stays hidden.
        /// </summary>
        public bool IsArrayColumnVisible => ArrayLength > 0;
        public bool IsBitOffsetColumnVisible => BitOffset != null;
        public bool IsByteOffsetColumnVisible => ByteOffset != null;
        /// <summary>
        /// The range column follows ByteOffset, so it is hidden for BOOL variables once their byte
        /// offset is null.
        /// </summary>
        public bool IsBitRangeColumnVisible => ByteOffset != null;
    }
}
