/*
 * A view model for one PLC I/O variable in an editable grid. It turns an address string into byte
 * and bit offsets and a bit range, and turns them back into an address. Each editable value has a
 * committed property and a string "...Input" twin. The grid writes to the twins, validation rules
 * check them, and CancelEdit commits the valid ones to this object and to the matching global
 * variable from RennoToLocator.AlFramework. That global variable is looked up by VarName, so a
 * rename must be committed before any other change is pushed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR;
using KsLanguage;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.RennoTo {
    public class IoVar: ValidatableViewModelBase, IEditableObject {

        /// <summary>
        /// Committed values shown in the grid. For BOOL variables _byteOffset stays null and
        /// _bitOffset counts bits from the start of the module.
        /// </summary>
        private string _name;
        private string _type;
        private int? _arrayLength;
        private int? _byteOffset;
        private int? _bitOffset;
        private string _bitRange;
        private string _desc;
        private string _address;
        private string _group;

        //created when doing inline editing
        private RelayCommand _selectIoVarTypeCommandCommand;
        /// <summary>
        /// Raw text typed during inline editing. Each is checked by the validator rule with the
        /// same property name and only copied into the committed fields by CancelEdit.
        /// </summary>
        private string _varNameInput;
        private string _varTypeInput;
        private string _byteOffsetInput;
        private string _bitOffsetInput;
        private string _descInput;

        /// <summary>
        /// Offsets come from parsing address. For BOOL the byte part is folded into the bit offset,
        /// so "%IB3.2.5" gives ByteOffset null and BitOffset 2*8+5 = 21; other types keep byte 2
        /// and bit 5. Rules are keyed by input property name so ValidateCaller in the setters and
        /// GetResult in the doneEditing methods find them.
        /// </summary>
        public IoVar(string name, string type, int? arrayLenght, string bitRange, string desc, string address, string group) {
            this.VarName = name;
            this.VarNameInput = this.VarName;
            this.VarType = type;
            this.VarTypeInput = this.VarType;
            this.ArrayLength = arrayLenght;
            this.BitRange = bitRange;
            this.Description = desc;
            this.DescriptionInput = this.Description;
            this.Address = address;

            var byteOffset = IoVar.GetByteOffset(this.Address);
            var bitOffset = IoVar.GetBitOffset(this.Address);
            // IsBoolType reads VarType, so VarType must already be set here.
            if (this.IsBoolType) {
                this.ByteOffset = null;
                this.BitOffset = byteOffset * 8 + (bitOffset ?? 0);
            } else {
                this.ByteOffset = byteOffset;
                this.BitOffset = bitOffset;
            }

            this.ByteOffsetInput = this.ByteOffset.ToString();
            this.BitOffsetInput = this.BitOffset?.ToString();

            this.Group = group;

            this.Validator.AddRule("VarNameInput", () => PlcVarNameValidator.ValidatePlcVarName(RennoToLocator.AlFramework, this.VarNameInput, false, this.VarName));
            this.Validator.AddRule("VarTypeInput", () => RuleResultHelper.AssertNotNull(this.VarTypeInput));
            this.Validator.AddRule("VarTypeInput", () => {
                var result = new RuleResult();
                var strTypes = GetAvailableIoType().Select(d => d.ToString());
                // The comparison is against upper-case enum names, so "bool" passes as BOOL, but
                // STRING never passes because GetAvailableIoType leaves it out.
                if(strTypes.Contains(this.VarTypeInput.ToUpper())) {
                    return result;
                } else {
                    result.AddError(LAN.NOT_SUPPORTED_TYPE);
                    return result;
                }
                
            });
            // BOOL variables must leave the byte column empty and other types the bit column; the
            // rule reads VarType, not VarTypeInput, so it checks against the type currently
            // committed.
            this.Validator.AddRule("ByteOffsetInput", () => {
                if(this.IsBoolType) {
                    return RuleResultHelper.AssertIsNullOrEmpty(this.ByteOffsetInput);
                } else {
                    var useless = this.ByteOffsetInputVal;
                    return RuleResultHelper.AssertEqualOrLarger0(useless);
                }
            });
            this.Validator.AddRule("BitOffsetInput", () => {
                if(this.IsBoolType) {
                    var useless = this.BitOffsetInputVal;
                    return RuleResultHelper.AssertEqualOrLarger0(useless);
                } else {
                    return RuleResultHelper.AssertIsNullOrEmpty(this.BitOffsetInput);
                }
            });
            this.Validator.AddRule("DescriptionInput", () => RuleResultHelper.AssertStringLength(this.DescriptionInput, RennoToConst.MAX_VAR_DESC_LENGTH));
        }

        /// <summary>
        /// Derives the range from the parsed offsets and checks it against ioLength. If the check
        /// returns an error, BitRange shows the error message instead of "start - end". Types
        /// GetBitRange cannot size leave it empty.
        /// </summary>
        public IoVar(IPlcVar plcVar, uint ioLength) : this(plcVar.Name, plcVar.Type, plcVar.ArraySize, "", plcVar.Description, plcVar.DataBlock, plcVar.Group) {
            var br = IoVar.GetBitRange(plcVar.Type, plcVar.ArraySize, this.ByteOffset, this.BitOffset);
            if (br == null) {
                this.BitRange = "";
            } else {
                var e = CompileValidator.ValidateRangeForIoVar(br.Value, ioLength);
                this.BitRange = (e == null) ? br.ToString() : e.Value.Message;
            }
        }

        /// <summary>
        /// Uses the caller's bitRange text as-is, with no computation or check.
        /// </summary>
        public IoVar(IPlcVar plcVar, string bitRange) : this(plcVar.Name, plcVar.Type, plcVar.ArraySize, bitRange, plcVar.Description, plcVar.DataBlock, plcVar.Group) {
        }

        public string VarName {
            get { return this._name; }
            private set {
                // Ordinal equality skips redundant notifications. The setter is private, so
                // outside code renames through SetVarName, which also resets the input twin.
                if (string.Equals(this._name, value, StringComparison.Ordinal)) return;
                this._name = value;
                this.RaisePropertyChanged(nameof(VarName));
            }
        }

        public void SetVarName(string name) {
            this.VarName = name;
            this.VarNameInput = name;
        }

        public string VarType {
            get { return this._type; }
            set {
                if (string.Equals(this._type, value, StringComparison.Ordinal)) return;
                this._type = value;
                // IsBoolType is derived from VarType, so bindings to it are refreshed here.
                this.RaisePropertyChanged(nameof(IsBoolType));
                this.RaisePropertyChanged(nameof(VarType));
                
            }
        }
        public bool IsBoolType { get { return this.VarType?.ToUpper() == IEC_Type.BOOL.ToString(); } }
        public int? ArrayLength {
            get { return this._arrayLength; }
            set {
                if (int.Equals(this._arrayLength, value)) return;
                this._arrayLength = value;
                this.RaisePropertyChanged(nameof(ArrayColumnText));
                this.RaisePropertyChanged(nameof(IsArrayColumnVisible));
                this.RaisePropertyChanged(nameof(ArrayLength));
            }
        }
        /// <summary>
        /// A null length does not equal 0, so it shows the empty string of a null int? rather than
        /// LAN.NO.
        /// </summary>
        public string ArrayColumnText { get { return this.ArrayLength != 0 ? this.ArrayLength.ToString() : LAN.NO; } }

        public int? ByteOffset {
            get { return this._byteOffset; }
            set {
                if (int.Equals(this._byteOffset, value)) return;
                this._byteOffset = value;
                // Both column flags read ByteOffset, which is why this setter notifies them.
                this.RaisePropertyChanged(nameof(IsByteOffsetColumnVisible));
                this.RaisePropertyChanged(nameof(IsBitRangeColumnVisible));
                this.RaisePropertyChanged(nameof(ByteOffset));
            }
        }
        public int? BitOffset {
            get { return this._bitOffset; }
            set {
                if (int.Equals(this._bitOffset, value)) return;
                this._bitOffset = value;
                this.RaisePropertyChanged(nameof(IsBitOffsetColumnVisible));
                this.RaisePropertyChanged(nameof(BitOffset));
            }
        }
        public string BitRange {
            get { return this._bitRange; }
            set {
                if (string.Equals(this._bitRange, value, StringComparison.Ordinal)) return;
                this._bitRange = value;
                this.RaisePropertyChanged(nameof(BitRange));
            }
        }
        public string Description {
            get { return this._desc; }
            set {
                if (string.Equals(this._desc, value, StringComparison.Ordinal)) return;
                this._desc = value;
                this.RaisePropertyChanged(nameof(Description));
            }
        }
        public string Address {
            get { return this._address; }
            private set {
                if (string.Equals(this._address, value, StringComparison.Ordinal)) return;
                this._address = value;
                // ModuleEtherCatIndex is parsed from Address, so it is refreshed here.
                this.RaisePropertyChanged(nameof(ModuleEtherCatIndex));
                this.RaisePropertyChanged(nameof(Address));
            }
        }
        
        public string Group {
            get { return this._group; }
            set {
                if (string.Equals(this._group, value, StringComparison.Ordinal)) return;
                this._group = value;
                this.RaisePropertyChanged(nameof(Group));
            }
        }
        public int ModuleEtherCatIndex { get { return IoVar.GetModuleEtherCatIndex(this.Address); } }
        #region Static

        /// <summary>
        /// Only the "%I" and "%Q" prefixes are recognised. Anything else gives null, which
        /// updateAddress cannot accept.
        /// </summary>
        public static IoType? GetIoType(string dataBlock) {
            if(dataBlock.StartsWith("%I")) return IoType.Input;
            if(dataBlock.StartsWith("%Q")) return IoType.Output;
            return null;
        }

        /// <summary>
        /// Two dots mean "module.byte.bit", so the text between the first and last dot is taken:
        /// "%IB3.12.5" gives 12. One dot means "module.byte": "%QB3.12" gives 12. Other dot counts
        /// throw NotSupportedException.
        /// </summary>
        public static int GetByteOffset(string dataBlock) {
            int count = dataBlock.Count(d => d == '.');
            if(count == 2) {
                int start = dataBlock.IndexOf('.') + 1;
                int end = dataBlock.LastIndexOf('.') - 1;
                return int.Parse(dataBlock.Substring(start, end - start + 1));
            } else if(count == 1) {
                return int.Parse(dataBlock.Substring(dataBlock.LastIndexOf('.') + 1));
            } else {
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Returns the digits after the last dot only when a bit part exists ("%IB3.12.5" gives 5);
        /// a single dot gives null.
        /// </summary>
        public static int? GetBitOffset(string dataBlock) {
            int count = dataBlock.Count(d => d == '.');
            if(count == 2) {
                return int.Parse(dataBlock.Substring(dataBlock.LastIndexOf('.') + 1));
            } else if(count == 1) {
                return null;
            } else {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Takes the digits from the first digit up to the first dot, so "%IB3.12.5" gives 3. An
        /// address with no digit makes IndexOfAny return -1 and Substring throw.
        /// </summary>
        public static int GetModuleEtherCatIndex(string dataBlock) {
            var startIndex = dataBlock.IndexOfAny("0123456789".ToCharArray());
            var etherCatindexStr = dataBlock.Substring(startIndex);
            return int.Parse(new string(etherCatindexStr.TakeWhile(d => d != '.').ToArray()));
        }

        /// <summary>
        /// Returns an inclusive range counted in bits from the module start, or null for unknown
        /// types, STRING or types with no bit size. Example: if GetBitSize gives 16, array size 4,
        /// byte offset 2 and null bit offset, the size is 64 bits, start = 16 and end = 79. A null
        /// or zero array size counts as one element.
        /// </summary>
        public static BitRange? GetBitRange(string varType, int? arraySize, int? byteOffset, int? bitOffset) {
            IEC_Type type;
            if(!Enum.TryParse(varType, out type) || type == IEC_Type.STRING) return null;
            var singleBitSize = type.GetBitSize();
            if(singleBitSize == null)return null;
            int bitSize = (arraySize == null || arraySize == 0) ? (int)singleBitSize : (int) (arraySize * singleBitSize);
            int byteOff = byteOffset == null ? 0 : (int)byteOffset;
            int bitOff = bitOffset == null ? 0 : (int)bitOffset;
            int start = byteOff * 8 + bitOff;
            int end = start + bitSize - 1;
            return new BitRange { Start = start, End = end };
        }

        /// <summary>
        /// Reverses the constructor's folding. A bit offset above 7 is split into whole bytes and a
        /// remainder: byte null, bit 21 gives byte 2, bit 5, so "%IB3.2.5" round-trips. A null bit
        /// offset leaves the bit part off, giving "%QB3.2".
        /// </summary>
        public static string GetDataBlock(int etherCatIndex, int? byteOffset, int? bitOffset, string varType, IoType ioType) {
            var strIoType = ioType == IoType.Input ? "I" : "Q";
            IEC_Type type;
            Enum.TryParse(varType, out type);
            int byteOff = byteOffset == null ? 0 : (int)byteOffset;
            if(bitOffset != null && bitOffset > 7) {
                var a = ((int)bitOffset) % 8;
                var b = ((int)bitOffset) / 8;
                byteOff += b;
                bitOffset = a;
            }
            var ret = $"%{strIoType}B{etherCatIndex}.{byteOff}";
            if(bitOffset != null) {
                ret += $".{bitOffset}";
            }
            return ret;
        }
        #endregion

        #region created for inline editing
        /// <summary>
        /// Created lazily and cached. It opens the type picker as a modal dialog owned by the main
        /// window. Only a non-empty choice is copied into VarTypeInput, and the IoVarTypeSelected
        /// message is broadcast so listeners can react.
        /// </summary>
        public RelayCommand SelectIoVarTypeCommand {
            get {
                return this._selectIoVarTypeCommandCommand
                    ?? (this._selectIoVarTypeCommandCommand = new RelayCommand(() => {
                        var w = new IoVarTypeSelector();
                        var vm = new IoVarTypeSelectorVM();
                        w.DataContext = vm;
                        Locator.MainWindow.OwnWindow(w);
                        w.ShowDialog();
                        if(!string.IsNullOrEmpty(vm.SelectedType)) {
                            this.VarTypeInput = vm.SelectedType;
                            Messenger.Default.Send(new IoVarTypeSelected());
                        }
                    })
                    );
            }
        }

        /// <summary>
        /// Each input setter re-runs the rules registered under its own name through
        /// ValidateCaller. Only VarTypeInput also raises PropertyChanged, so the others refresh
        /// their bindings only through validation.
        /// </summary>
        public string VarNameInput { get { return this._varNameInput; } set { if(this._varNameInput == value) return; this._varNameInput = value; this.Validator.ValidateCaller(); } }
        public string VarTypeInput { get { return this._varTypeInput; } set { if(this._varTypeInput == value) return; this._varTypeInput = value; this.Validator.ValidateCaller(); this.RaisePropertyChanged(nameof(VarTypeInput)); } }
        public string ByteOffsetInput { get { return this._byteOffsetInput; } set { if(this._byteOffsetInput == value) return; this._byteOffsetInput = value; this.Validator.ValidateCaller(); } }
        /// <summary>
        /// Parsed view of the typed text used by the offset rules and doneEditing methods; text
        /// that ToInt cannot read gives null.
        /// </summary>
        public int? ByteOffsetInputVal { get { return this.ByteOffsetInput.ToInt(); } }
        public string BitOffsetInput { get { return this._bitOffsetInput; } set { if(this._bitOffsetInput == value) return; this._bitOffsetInput = value; this.Validator.ValidateCaller(); } }
        public int? BitOffsetInputVal { get { return this.BitOffsetInput.ToInt(); } }
        public string DescriptionInput { get { return this._descInput; } set { if(this._descInput == value) return; this._descInput = value; this.Validator.ValidateCaller(); } }
        
        public void BeginEdit() { }
        /// <summary>
        /// Commits here rather than in EndEdit, which is empty. If the global variable can no
        /// longer be found under VarName, every input is reset to the committed values and nothing
        /// is written.
        /// </summary>
        public void CancelEdit() {
            if (RennoToLocator.AlFramework.GetGlobalVariable(this.VarName) == null) {
                KMessageBox.Show(Locator.MainWindow, LAN.ERR_PLZ_PRESS_UPDATE_BTN);
                this.VarNameInput = this.VarName;
                this.VarTypeInput = this.VarType;
                this.ByteOffsetInput = this.ByteOffset.ToString();
                this.BitOffsetInput = this.BitOffset.ToString();
                this.DescriptionInput = this.Description;
                return;
            }

            // The name goes first so that the lookups by VarName in the later steps and in
            // updateAddress find the renamed variable. The offsets go before the type, so their
            // rules still see the old type.
            this.VarName_doneEditing();
            this.ByteOffset_doneEditing();
            this.BitOffset_doneEditing();
            this.VarType_doneEditing();
            this.Description_doneEditing();

            // Makes the offset shape match the final type: BOOL keeps only a bit offset,
            // defaulting to 0, and other types only a byte offset, defaulting to 0. Clearing the
            // unused input keeps its rule satisfied.
            if (this.IsBoolType) {
                if (this.BitOffset == null) this.BitOffset = 0;
                this.ByteOffset = null;
                this.ByteOffsetInput = null;
            } else {
                if (this.ByteOffset == null) this.ByteOffset = 0;
                this.BitOffset = null;
                this.BitOffsetInput = null;
            }
            // A null range (e.g. for an unsized type) turns into an empty string through Nullable
            // ToString. The address is then rebuilt on the same module from the normalised
            // offsets.
            this.BitRange = IoVar.GetBitRange(this.VarType, this.ArrayLength, this.ByteOffset, this.BitOffset).ToString();
            this.updateAddress(this.ModuleEtherCatIndex);
        }
        
        private void VarName_doneEditing() {
            if (this.VarNameInput == this.VarName) return;//not changed

            // Yes renames with refactoring and saving and may be cancelled inside that call. No
            // only renames the global variable and enables Save. Any other answer puts the input
            // back to the old name.
            if (this.Validator.GetResult("VarNameInput").IsValid) {
                var alFramework = RennoToLocator.AlFramework;
                var result = KMessageBox.Show(Locator.MainWindow, LAN.DO_U_WANT_TO_REFACTOR_VAR_NAME, MessageBoxButton.YesNoCancel, LAN.REFACTOR_AND_SAVE, LAN.ONLY_VAR_RENAMED, LAN.CANCEL_RENAME);
                if (result == MessageBoxResult.Yes) {
                    // The current window and tree caption are captured before the refactor so that
                    // window can be reopened afterwards.
                    var tree1Path = alFramework.HMIGetCurElementPath(ElementDef.tree1);
                    var tree1Caption = alFramework.HMIGetCaption(ElementDef.tree1, tree1Path);
                    var winName = alFramework.GetCurrentWindowName();
                    bool cancel;
                    AlFramework.SaveAndRefactorVariableName(alFramework, this.VarName, this.VarNameInput, out cancel);
                    if (cancel) {
                        this.VarNameInput = this.VarName;
                        return;
                    } else {
                        if (!string.IsNullOrEmpty(winName) && !string.IsNullOrEmpty(tree1Caption))
                            alFramework.OpenWindowAsync(winName, tree1Caption);
                    }
                } else if (result == MessageBoxResult.No) {
                    var variable = alFramework.GetGlobalVariable(this.VarName);
                    variable.Name = this.VarNameInput;
                    alFramework.EnableSaveButton();
                } else {
                    this.VarNameInput = this.VarName;
                    return;
                }
                this.VarName = this.VarNameInput;
                alFramework.RefreshGlobalVariables();
            } else {//not valid
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                // Writes the backing field directly so the setter's ValidateCaller does not run.
                // Then it validates explicitly so the error display clears for the restored value.
                this._varNameInput = this.VarName;
                this.Validator.Validate("VarNameInput");
            }
        }
        private void VarType_doneEditing() {
            if(this.VarTypeInput == this.VarType) return;//not changed

            if(this.Validator.GetResult("VarTypeInput").IsValid) {
                // Stored in upper case to match the IEC_Type names, and pushed to the global
                // variable before the local VarType changes.
                this.VarTypeInput = this.VarTypeInput.ToUpper();
                var ioVar = RennoToLocator.AlFramework.GetGlobalVariable(this.VarName);
                ioVar.Type = this.VarTypeInput;
                RennoToLocator.AlFramework.EnableSaveButton();
                this.VarType = this.VarTypeInput;
            } else {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                this._varTypeInput = this.VarType;
                this.Validator.Validate("VarTypeInput");
            }
        }
        private void ByteOffset_doneEditing() {
            // Returns only when a parsed value equals the current offset. Empty text or a change
            // falls through to validation, so an empty input can set ByteOffset to null.
            if(this.ByteOffsetInputVal != null && this.ByteOffsetInputVal == this.ByteOffset) return;
            if(this.Validator.GetResult("ByteOffsetInput").IsValid) {
                this.ByteOffset = this.ByteOffsetInputVal;
            } else {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                this._byteOffsetInput = this.ByteOffset.ToString();
                this.Validator.Validate("ByteOffsetInput");
            }
        }
        private void BitOffset_doneEditing() {
            // Same rule as ByteOffset_doneEditing: empty text is validated and may set BitOffset
            // to null.
            if(this.BitOffsetInputVal != null && this.BitOffsetInputVal == this.BitOffset) return;
            if(this.Validator.GetResult("BitOffsetInput").IsValid) {
                this.BitOffset = this.BitOffsetInputVal;
            } else {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                this._bitOffsetInput = this.BitOffset.ToString();
                this.Validator.Validate("BitOffsetInput");
            }
        }
        private void Description_doneEditing() {
            if(this.DescriptionInput == this.Description) return;
            if(this.Validator.GetResult("DescriptionInput").IsValid) {
                this.Description = this.DescriptionInput;
                var ioVar = RennoToLocator.AlFramework.GetGlobalVariable(this.VarName);
                ioVar.Description = this.Description;
                RennoToLocator.AlFramework.EnableSaveButton();
            } else {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                this._descInput = this.Description;
                this.Validator.Validate("DescriptionInput");
            }
        }

        public void EndEdit() { }

        /// <summary>
        /// All IEC types except STRING; the VarTypeInput rule uses this list.
        /// </summary>
        public static IEnumerable<IEC_Type> GetAvailableIoType() {
            return Enum.GetValues(typeof(IEC_Type)).Cast<IEC_Type>().Where(d => d != IEC_Type.STRING);
        }

        /// <summary>
        /// Moves the variable to another module while keeping its offsets, type and input/output
        /// direction.
        /// </summary>
        public void UpdateModuleEthercatIndex(int index) {
            this.updateAddress(index);
        }

        private void updateAddress(int moduleEthercatIndex) {
            var alFramework = RennoToLocator.AlFramework;
            // The direction comes from the current Address, so Address must start with "%I" or
            // "%Q" or Value throws. The global variable is written only when its data block
            // actually changes.
            var dataBlock = IoVar.GetDataBlock(moduleEthercatIndex, this.ByteOffset, this.BitOffset, this.VarType, IoVar.GetIoType(this.Address).Value);
            var alPlcVar = alFramework.GetGlobalVariable(this.VarName);
            if(dataBlock == alPlcVar.DataBlock) return;
            alPlcVar.DataBlock = dataBlock;
            this.Address = dataBlock;
        }

        #endregion

        #region Auto update with IsArrayColumnVisible
        public bool IsArrayColumnVisible { get { return this.ArrayLength == null ? false : this.ArrayLength > 0; } }
        public bool IsBitOffsetColumnVisible { get { return this.BitOffset != null; } }
        public bool IsByteOffsetColumnVisible { get { return this.ByteOffset != null; } }
        /// <summary>
        /// The bit range column follows ByteOffset, so it is hidden for BOOL variables, whose
        /// ByteOffset is null.
        /// </summary>
        public bool IsBitRangeColumnVisible { get { return this.ByteOffset != null; } }
        #endregion
    }

    /// <summary>
    /// Inclusive bit positions counted from the module start. Shown as "Start - End", e.g. "16 -
    /// 79".
    /// </summary>
    public struct BitRange {
        public int Start { get; set; }
        public int End { get; set; }

        public override string ToString() {
            return string.Format("{0} - {1}", this.Start, this.End);
        }
    }
    /// <summary>
    /// Empty message sent through Messenger when a type is picked in the selector dialog.
    /// </summary>
    public class IoVarTypeSelected {
    }

}
