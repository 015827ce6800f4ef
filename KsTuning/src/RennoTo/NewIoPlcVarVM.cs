/*
 * Dialog view model that creates a new global PLC variable and assigns it to one camp's input or
 * output side. A BOOL type is placed by bit offset with the byte offset left empty, and every
 * other type by byte offset with the bit offset left empty; changing the type resets both to
 * match. Reading BitMapping builds the bit range from the type and offsets, checks it against the
 * camp length captured at construction, and sets IsExceedLength as a side effect. OkCommand reads
 * BitMapping, adds the global variable, wraps it as an IoVar and assigns it. The constructor also
 * picks a default name not yet in use by appending a counter.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class NewIoPlcVarVM : ValidatableViewModel
    {
        private readonly AlFramework _alframework;

        private readonly uint _ioLength;

        private readonly IoCamp _io;

        private readonly IoType _ioType;

        private const string DEFAULT_NAME = "IoVariable";


        public NewIoPlcVarVM(AlFramework alframework, IVariableNameValidator variableNameValidator,  uint ioLength, IoCamp io, IoType ioType)
        {
            _alframework = alframework;

            _ioLength = ioLength;

            _io = io;

            _ioType = ioType;

            NameInput = DEFAULT_NAME;

            // The first supported type is the default. First throws if GetSupportedIoType yields
            // nothing.
            SelectedType = AvailableTypes.First();

            RaisePropertyChanged("BitMapping");

            this.Validator.AddRule(nameof(NameInput), () => variableNameValidator.ValidateNewName(NameInput, null));

            this.Validator.AddRule(nameof(DescriptionInput), () => RuleResultHelper.AssertStringLength(DescriptionInput, 190));

            // For BOOL the byte offset must be empty. For other types the text is converted to an
            // int and must be 0 or more; text that does not convert is passed as null.
            this.Validator.AddRule(nameof(ByteOffsetInput), ()=> 
            {
                if (SelectedTypeVal == IEC_Type.BOOL)
                {
                    return RuleResultHelper.AssertIsNullOrEmpty(ByteOffsetInput);
                }
                else
                {
                    if (ByteOffsetInputVal != null)
                        return RuleResultHelper.AssertEqualOrLarger0(Convert.ToDouble(ByteOffsetInputVal));
                    else
                        return RuleResultHelper.AssertEqualOrLarger0(null);
                }
                
            });

            // Mirrors the byte-offset rule: BOOL requires a bit offset of 0 or more, and every
            // other type requires an empty bit offset.
            this.Validator.AddRule(nameof(BitOffsetInput), () =>
            {
                if (SelectedTypeVal == IEC_Type.BOOL)
                {
                    if (BitOffsetInputVal != null)
                        return RuleResultHelper.AssertEqualOrLarger0(Convert.ToDouble(BitOffsetInputVal));
                    else
                        return RuleResultHelper.AssertEqualOrLarger0(null);
                }
                else
                {
                    return RuleResultHelper.AssertIsNullOrEmpty(BitOffsetInput);
                }
            });

            // Runs after the rules are added because both setters call ValidateAll. The fields
            // start as "0", so each of these assignments does reach its setter.
            BitOffsetInput = SelectedTypeVal == IEC_Type.BOOL ? "0" : null;
            ByteOffsetInput = SelectedTypeVal == IEC_Type.BOOL ? null : "0";

            IsUsingBitOffset = SelectedTypeVal == IEC_Type.BOOL;

            // Reapplies the same offset defaults on every later type change, so leftover offsets
            // never carry over from one type to another.
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SelectedType))
                {
                    BitOffsetInput = SelectedTypeVal == IEC_Type.BOOL ? "0" : null;
                    ByteOffsetInput = SelectedTypeVal == IEC_Type.BOOL ? null : "0";

                    IsUsingBitOffset = SelectedTypeVal == IEC_Type.BOOL;
                }
            };

            // Set a default name to avoid name duplicate
            this.Validator.Validate(nameof(NameInput));
            // If the default name is taken, the loop tries IoVariable1, IoVariable2 and so on.
            // Each assignment revalidates the name through the NameInput setter. After the try
            // with counter 100001 it gives up and keeps that name.
            int loopCounter = 0;
            while (HasError(nameof(NameInput)))
            {
                loopCounter++;
                NameInput = $"{DEFAULT_NAME}{loopCounter}";
                if (loopCounter > 100000)
                {
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return;
                }
            }


        }

        /// <summary>
        /// Itemsource to select the type
        /// </summary>
        public IEnumerable<BindingItem> AvailableTypes => IEC_Type_Helper.GetSupportedIoType().Select(a => a.ToBindingItem());

        BindingItem? _selectedType;
        /// <summary>
        /// Selected BindingItem from AvailableTypes
        /// </summary>
        public BindingItem? SelectedType
        {
            get => _selectedType;
            set
            {
                // Nullable.Equals treats two nulls as equal and compares the values otherwise.
                if (Nullable.Equals(_selectedType, value))
                    return;

                _selectedType = value;
                // SelectedTypeVal and BitMapping both depend on the selection, so bindings are
                // told to read them again.
                RaisePropertyChanged(nameof(SelectedTypeVal));
                RaisePropertyChanged(nameof(BitMapping));

                RaisePropertyChanged(nameof(SelectedType));
            }
        }

        /// <summary>
        /// Possible value of this variable
        /// </summary>
        private IEC_Type? SelectedTypeVal => SelectedType.HasValue ? (IEC_Type)SelectedType.Value.Value : (IEC_Type?)null;

        /// <summary>
        /// Use BIT as the last index
        /// </summary>
        private bool _isUsingBitOffset;

        public bool IsUsingBitOffset
        {
            get => _isUsingBitOffset;
            private set
            {
                if (_isUsingBitOffset == value)
                    return;

                _isUsingBitOffset = value;
                this.RaisePropertyChanged(nameof(IsUsingBitOffset));
            }
        }

        private string _nameInput;

        public string NameInput
        {
            get => _nameInput;
            set
            {
                if (string.Equals(_nameInput, value, StringComparison.Ordinal))
                    return;

                _nameInput = value;

                this.RaisePropertyChanged(nameof(NameInput));
                // IsOkButtonEnabled is notified after validation so that it reflects the new
                // HasErrors.
                this.Validator.ValidateCaller(nameof(NameInput));
                RaisePropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

        private string _byteOffsetInput = "0";
        public string ByteOffsetInput
        {
            get => _byteOffsetInput;
            set
            {
                if (string.Equals(_byteOffsetInput, value, StringComparison.Ordinal))
                    return;

                _byteOffsetInput = value;

                RaisePropertyChanged(nameof(ByteOffsetInputVal));
                RaisePropertyChanged(nameof(ByteOffsetInput));

                // ValidateAll runs every rule, including the name rule. BitMapping is re-announced
                // only when all inputs are valid, while the OK state is always refreshed.
                if (Validator.ValidateAll().IsValid)
                {
                    RaisePropertyChanged(nameof(BitMapping));
                }
                RaisePropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

        /// <summary>
        /// Null when ToInt yields no value for the text.
        /// </summary>
        public int? ByteOffsetInputVal => ByteOffsetInput.ToInt();

        private string _bitOffsetInput = "0";

        public string BitOffsetInput
        {
            get => _bitOffsetInput;
            set
            {
                if (string.Equals(_bitOffsetInput, value, StringComparison.Ordinal))
                    return;

                _bitOffsetInput = value;

                RaisePropertyChanged(nameof(BitOffsetInputVal));
                RaisePropertyChanged(nameof(BitOffsetInput));

                if (Validator.ValidateAll().IsValid)
                {
                    RaisePropertyChanged(nameof(BitMapping));
                }

                RaisePropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

        public int? BitOffsetInputVal => BitOffsetInput.ToInt();

        /// <summary>
        /// Reading this property sets IsExceedLength, which OkCommand relies on.
        /// </summary>
        public string BitMapping
        {
            get
            {
                if (SelectedTypeVal != null)
                {
                    // The type is passed by its name, and array length is null because this dialog
                    // creates only scalar variables.
                    var _range = IoVar.GetBitRange(SelectedTypeVal.Value.ToString(), null, ByteOffsetInputVal, BitOffsetInputVal);
                    if (_range == null)
                    {
                        return "";
                    }
                    else
                    {
                        // The check uses the length captured when the dialog opened, so later
                        // length edits on the camp do not affect it.
                        var _error = CompileValidator.ValidateRangeForIoVar(_range.Value, this._ioLength);
                        // IsExceedLength is set only here and in the no-type branch below. A null
                        // range leaves its previous value in place.
                        IsExceedLength = _error != null;
                        return _error?.Message ?? _range.Value.ToString();
                    }
                }
                else
                {
                    IsExceedLength = false;
                    return "";
                }
            }
        }

        private bool _isExceedLength;
        public bool IsExceedLength
        {
            get => _isExceedLength;
            set
            {
                if (_isExceedLength == value)
                    return;

                _isExceedLength = value;

                RaisePropertyChanged(nameof(IsExceedLength));
            }
        }


        private string _descriptionInput;

        public string DescriptionInput
        {
            get => _descriptionInput;
            set
            {
                if (string.Equals(_descriptionInput, value, StringComparison.Ordinal))
                    return;

                _descriptionInput = value;

                this.RaisePropertyChanged(nameof(DescriptionInput));
                this.Validator.ValidateCaller(nameof(DescriptionInput));
                RaisePropertyChanged(nameof(IsOkButtonEnabled));
            }
        }



        /// <summary>
        /// OK is enabled only while no rule reports an error.
        /// </summary>
        public bool IsOkButtonEnabled => !HasErrors;


        /// <summary>
        /// Returns false when the offset runs past the module, and returns false and shows the
        /// name-used message if AddGlobalVariable throws, whatever the exception is. Returns true
        /// only after the new variable is assigned to this camp.
        /// </summary>
        public bool OkCommand()
        {
            // Reading BitMapping refreshes IsExceedLength.
            var bitMapping = BitMapping;
            // IsExceedLength is true only when a range was built and failed the length check.
            if (IsExceedLength)
            {
                return false;
            }

            PlcVar _plcVar;
            try
            {
                // The data block address is built from the camp index, both offsets and the
                // IoType, and the variable is added under the "IO_Variables" group with an empty
                // PlcArrayInfo.
                _plcVar = _alframework.AddGlobalVariable(NameInput, SelectedTypeVal.Value
                    , IoVar.GetDataBlock(_io.Index, ByteOffsetInputVal, BitOffsetInputVal, _ioType), "IO_Variables"
                    ,new PlcArrayInfo()
                    , "", 0, DescriptionInput);
            }
            catch (Exception)
            {
                // Every exception from adding the variable is shown as the name-used message.
                KMessageBox.Show(Locator.MainWindow, LAN.NAME_USED);
                return false;
            }

            // The IoVar gets the mapping text read at the start. Because an exceeding range has
            // already returned, this is either the range text or empty.
            var _ioVar = RennoToLocator.IoVarFactory.CreateIoVar(_plcVar, bitMapping);

            // Assigning to the camp's manager adds the variable to this side's list.
            _io.IoVarManager.AssignIoVar(_ioVar, _ioType);

            return true;
        }


    }
}
