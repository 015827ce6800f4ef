/*
 * Lets the user pick a PLC variable and map it onto an I/O module's process data at a byte or bit
 * offset. The constructor stores the module context and adds two validation rules, then selects a
 * variable; a missing or rejected variable closes the window through a messenger message. Each
 * offset text edit revalidates and refreshes the BitMappings preview, which also sets
 * IsExceedLength, and then refreshes the OK state. OKCommand checks everything again and may ask
 * before moving an address that is already set; it then creates the I/O variable and assigns it to
 * the module.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using MvvmValidation;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// BOOL variables are placed by bit offset and every other type by byte offset, and the offset
    /// that is not used must stay empty, as the two rules in the constructor enforce.
    /// </summary>
    public class AssignIoPlcVarVM : ValidatableViewModel
    {
        /// <summary>
        /// Module the variable is assigned to; its Index goes into the data block string.
        /// </summary>
        private readonly IoCamp _io;
        /// <summary>
        /// Length passed to ValidateRangeForIoVar to decide whether the computed bit range fits.
        /// </summary>
        private readonly uint _ioLength;
        private readonly IoType _ioType;

        /// <summary>
        /// Variable chosen in selectVariable; it stays null when none was returned, which disables
        /// OK and empties BitMappings.
        /// </summary>
        private PlcVar _selected;
        /// <summary>
        /// Searched in showAddressChangeWanring for the module that currently owns the variable's
        /// address.
        /// </summary>
        private readonly IModules _modules;

        public AssignIoPlcVarVM(IoCamp io, AlFramework alframework, uint ioLength, IoType ioType, IModules modules)
        {
            _modules = modules;
            _io = io;
            _ioLength = ioLength;
            _ioType = ioType;
            // Example: for a BOOL variable, ByteOffsetInput must be null or empty and
            // BitOffsetInput must be a number of 0 or more; for any other type it is the reverse.
            // Both rules call VarType.ToUpper(), so they rely on selectVariable having set
            // VarType.
            Validator.AddRule("ByteOffsetInput", () =>
            {
                if (VarType.ToUpper() == IEC_Type.BOOL.ToString())
                {
                    return RuleResultHelper.AssertIsNullOrEmpty(ByteOffsetInput);
                }
                return RuleResultHelper.AssertEqualOrLarger0(ByteOffsetInputVal);
            });
            Validator.AddRule("BitOffsetInput", () =>
            {
                if (VarType.ToUpper() != IEC_Type.BOOL.ToString())
                {
                    return RuleResultHelper.AssertIsNullOrEmpty(BitOffsetInput);
                }
                return RuleResultHelper.AssertEqualOrLarger0(BitOffsetInputVal);
            });

            // Runs last so both rules already exist when the offset setters inside it call
            // ValidateAll.
            selectVariable(alframework);
        }

        private void selectVariable(AlFramework alframework)
        {
            // A null result is taken as no selection and closes the window.
            _selected = alframework.KAssignPLCVar_raw("", "", "", PLCVARASSIGN_FLAG.NO_FLAG, PLCVARTYPES.ALL, "");

            if (_selected == null)
            {
                Messenger.Default.Send(new CloseAssingIoWindowMessage());
                return;
            }
            // A type that CompileValidator rejects shows its first error and also closes the
            // window.
            if (!ValidateIoVarCandidate(_selected))
            {
                Messenger.Default.Send(new CloseAssingIoWindowMessage());
                return;
            }
            RaisePropertyChanged("IsOkButtonEnabled");

            // VarType is set before the offsets because their setters run ValidateAll, and the
            // rules call VarType.ToUpper().
            VarType = _selected.Type.ToString();
            VarDesc = _selected.Description;
            VarName = _selected.Name;

            // A variable without an array size shows the localized NO text instead of a number.
            ArraySize = _selected.ArraySize == null ? KsLanguage.LAN.NO : _selected.ArraySize.ToString();
            IsUsingBitOffset = _selected.GetIecType() != null && _selected.GetIecType() == IEC_Type.BOOL;

            // Seeds the offset in use with 0 and clears the other, as the rules require: BOOL gets
            // bit 0 and no byte offset, any other type gets byte 0 and no bit offset.
            BitOffsetInput = IsUsingBitOffset ? "0" : null;
            ByteOffsetInput = IsUsingBitOffset ? null : "0";
            // Raised explicitly because the offset setters raise BitMappings only when the value
            // changed and all rules pass.
            RaisePropertyChanged("BitMappings");
        }

        /// <summary>
        /// Only the first error message is shown to the user.
        /// </summary>
        private static bool ValidateIoVarCandidate(PlcVar variable)
        {
            var errors = CompileValidator.ValidateVarTypeForIoVar(variable);
            if (errors.Count > 0)
            {
                KMessageBox.Show(Locator.MainWindow, errors.First().Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// These text properties raise PropertyChanged only when the new value differs by ordinal
        /// comparison.
        /// </summary>
        string _varName;
        public string VarName
        {
            get { return _varName; }
            set
            {
                if (string.Equals(_varName, value, StringComparison.Ordinal)) return;
                _varName = value;
                RaisePropertyChanged("VarName");
            }
        }

        string _varType;
        public string VarType
        {
            get { return _varType; }
            set
            {
                if (string.Equals(_varType, value, StringComparison.Ordinal)) return;
                _varType = value;
                RaisePropertyChanged("VarType");
            }
        }

        string _arraySize;
        public string ArraySize
        {
            get { return _arraySize; }
            set
            {
                if (string.Equals(_arraySize, value, StringComparison.Ordinal)) return;
                _arraySize = value;
                RaisePropertyChanged("ArraySize");
            }
        }

        string _varDesc;
        public string VarDesc
        {
            get { return _varDesc; }
            set
            {
                if (string.Equals(_varDesc, value, StringComparison.Ordinal)) return;
                _varDesc = value;
                RaisePropertyChanged("VarDesc");
            }
        }

        private string _byteOffsetInput = "0";
        public string ByteOffsetInput
        {
            get { return _byteOffsetInput; }
            set
            {
                if (string.Equals(_byteOffsetInput, value, StringComparison.Ordinal)) return;
                _byteOffsetInput = value;
                // BitMappings is raised again only when all rules pass, so an invalid entry leaves
                // the last valid mapping on screen; the OK state is raised either way.
                RaisePropertyChanged("ByteOffsetInputVal");
                RaisePropertyChanged("ByteOffsetInput");
                if (Validator.ValidateAll().IsValid)
                {
                    RaisePropertyChanged("BitMappings");
                }
                RaisePropertyChanged("IsOkButtonEnabled");
            }
        }

        /// <summary>
        /// Parsed form used by the rules, by GetBitRange and by GetDataBlock.
        /// </summary>
        public int? ByteOffsetInputVal
        {
            get { return ByteOffsetInput.ToInt(); }
        }

        private string _bitOffsetInput = "0";
        public string BitOffsetInput
        {
            get { return _bitOffsetInput; }
            set
            {
                if (string.Equals(_bitOffsetInput, value, StringComparison.Ordinal)) return;
                _bitOffsetInput = value;
                RaisePropertyChanged("BitOffsetInputVal");
                RaisePropertyChanged("BitOffsetInput");
                if (Validator.ValidateAll().IsValid)
                {
                    RaisePropertyChanged("BitMappings");
                }
                RaisePropertyChanged("IsOkButtonEnabled");
            }
        }

        public int? BitOffsetInputVal
        {
            get { return BitOffsetInput.ToInt(); }
        }

        private bool _isUsingBitOffset;
        public bool IsUsingBitOffset
        {
            get { return _isUsingBitOffset; }
            private set
            {
                if (_isUsingBitOffset == value) return;
                _isUsingBitOffset = value;
                RaisePropertyChanged("IsUsingBitOffset");
            }
        }

        /// <summary>
        /// Computes a preview of the occupied bit range from the type, the array size and both
        /// offsets; each read also updates IsExceedLength.
        /// </summary>
        public string BitMappings
        {
            get
            {
                if (_selected == null)
                {
                    return "";
                }
                var bitRange = IoVar.GetBitRange(_selected.Type, _selected.ArraySize, ByteOffsetInputVal, BitOffsetInputVal);
                // A null range gives an empty preview and leaves IsExceedLength unchanged.
                if (bitRange == null)
                {
                    return "";
                }
                // A non-null error means the range does not fit in _ioLength, and its message
                // replaces the range text.
                var validationError = CompileValidator.ValidateRangeForIoVar(bitRange.Value, _ioLength);
                IsExceedLength = validationError != null;
                // This text is also stored on the created I/O variable in OKCommand, which
                // refuses an out-of-range offset.
                return (validationError == null) ? bitRange.Value.ToString() : validationError.Value.Message;
            }
        }

        private bool _isExceedLength;
        public bool IsExceedLength
        {
            get { return _isExceedLength; }
            set
            {
                if (_isExceedLength == value) return;
                _isExceedLength = value;
                RaisePropertyChanged("IsExceedLength");
            }
        }

        /// <summary>
        /// Depends only on whether a variable was selected; offset validity is checked again in
        /// OKCommand.
        /// </summary>
        public bool IsOkButtonEnabled
        {
            get { return _selected != null; }
        }

        /// <summary>
        /// Returns false when the offsets are not valid or the user cancels the address-change
        /// warning; the variable is then left unassigned.
        /// </summary>
        public bool OKCommand()
        {
            // Set by showAddressChangeWanring when the user cancels its prompt.
            bool cancelOKCommand;

            // Reading BitMappings first refreshes IsExceedLength for the current offsets, so the
            // check below does not see a stale value.
            var bitMappings = BitMappings;
            if (!Validator.ValidateAll().IsValid || IsExceedLength)
            {
                return false;
            }

            // Runs before anything is created, so a cancel leaves the module unchanged.
            showAddressChangeWanring(_selected, out cancelOKCommand);
            if (cancelOKCommand)
            {
                return false; 
            }
            
            // The data block is built from the module index, both offsets and the direction, the
            // same way showAddressChangeWanring builds it for comparison.
            var ioVar = RennoToLocator.IoVarFactory.CreateIoVar(_selected.Name, _selected.Type, _selected.ArraySize, bitMappings, _selected.Description, IoVar.GetDataBlock(_io.Index, ByteOffsetInputVal, BitOffsetInputVal, _ioType), _selected.Group);
            _io.IoVarManager.AssignIoVar(ioVar, _ioType);

            return true;
        }

        /// <summary>
        /// Asks for confirmation when the variable already has a data block that differs from the
        /// new one and is not "Auto"; cancelOKCommand is true only if that prompt was cancelled.
        /// </summary>
        void showAddressChangeWanring(IPlcVar selected, out bool cancelOKCommand)
        {
            string originalDataBlock = selected.DataBlock;
            string newDataBlock = IoVar.GetDataBlock(_io.Index, ByteOffsetInputVal, BitOffsetInputVal, _ioType);
            if (originalDataBlock != newDataBlock && originalDataBlock != "Auto")
            {
                MessageBoxResult result;


                // A data block that parses to an I/O type belongs to an I/O module; any other
                // block gets the overwrite prompt below, which names the variable and both data
                // blocks.
                var ioType = IoVar.GetIoType(originalDataBlock);

                if (ioType != null)
                {
                    //reassigned from io variable
                    int currentIoIndex = IoVar.GetModuleEtherCatIndex(originalDataBlock);
                    // SingleOrDefault expects at most one module with that EtherCAT index and
                    // throws if there are more.
                    var previousIo = _modules.IoModules.SingleOrDefault(a => a.Index == currentIoIndex);
                    // Moving within the same module, or from a module that is no longer found,
                    // needs no prompt.
                    if (previousIo != null && !ReferenceEquals(previousIo, _io))
                    {
                        result = KMessageBox.Show(Locator.MainWindow, string.Format(KsLanguage.LAN.REASSIGN_IO_VAR_QUESTION, previousIo.ModuleVM.CustomName, ioType == IoType.Input? KsLanguage.LAN.INPUT : KsLanguage.LAN.OUTPUT), MessageBoxButton.OKCancel);
                    }
                    else
                    {
                        result = MessageBoxResult.OK;
                    }
                }
                else //reassigned from +-10V or 4-20mA
                {
                    result = KMessageBox.Show(Locator.MainWindow, string.Format(KsLanguage.LAN.ADDRESS_OVERWRITE_QUESTION, selected.Name, originalDataBlock, newDataBlock), MessageBoxButton.OKCancel);
                }

                if (result == MessageBoxResult.Cancel)
                {
                    cancelOKCommand = true;
                    return;
                }
            }
            cancelOKCommand = false;
        }
    }
    /// <summary>
    /// Empty marker sent to ask for the assign window to close; it carries no data.
    /// </summary>
    public class CloseAssingIoWindowMessage
    {
    }
}
