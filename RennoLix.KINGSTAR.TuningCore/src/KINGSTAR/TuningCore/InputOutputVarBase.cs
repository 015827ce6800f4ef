/*
 * View model for one I/O variable row of a module. It holds a name, a data type, an offset, a
 * number format and a value conversion, and it derives a bit range that it checks against expected
 * and actual lengths. The constructor subscribes to the I/O model and to both length configs, and
 * Dispose detaches those handlers. The user edits through the NameInput and OffsetInput strings,
 * which are copied into Name and Offset only when their validation rules pass; CancelEdit either
 * commits the edit or resets it. Subclasses supply the name prefix, both lengths and
 * UpdateCurrentValue, and map raw values with the two conversion methods.
 */
using MvvmValidation;
using RennoLix.KINGSTAR.ProjectLoader;
using IoDataType = ESIBase.IoDataType;
using System;
using System.Linq;
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;
using static System.Environment;
using ESIBase;
using System.Collections;
using System.Collections.Generic;
using LAN = KsLanguage.LAN;
using GalaSoft.MvvmLight.Messaging;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Combines validation, IEditableObject cell editing and event cleanup for one variable row; a
    /// change to Name, Offset, Type, Format or ConversionInfo is broadcast to the module.
    /// </summary>
    public abstract class InputOutputVarBase : ValidatableViewModel, IInputOutputVarBase, IEditableObject, IDisposable
    {
        #region Non Bindable Properties

        protected IKMessageBoxService MessageBoxService;

        protected IIoModel _io;
        protected IModuleIoConfig _ioConfig;

        /// <summary>
        /// Used by getNewName to build default names of the form prefix_xxxx.
        /// </summary>
        protected abstract string DefaultNamePrefix { get; }
        /// <summary>
        /// updateBitRange compares both lengths against BitRange.EndBit + 1, so they are treated as
        /// bit counts.
        /// </summary>
        protected abstract uint ExpectedLength { get; }
        protected abstract uint ActualLength { get; }

        #endregion

        #region Constructor
        /// <summary>
        /// Order matters: IsOp is copied before any bit range work, the rules exist before Name is
        /// set, and the change broadcaster is attached last.
        /// </summary>
        public InputOutputVarBase(IIoModel io, IModuleIoConfig ioConfig, IVariableNameValidator variableNameValidator, IKMessageBoxService messageBoxService)
        {
            _io = io;
            _ioConfig = ioConfig;
            MessageBoxService = messageBoxService;

            // Must be set before updateBitRange, because the actual-length check only applies
            // while IsOp is true.
            IsOp = _io.IsOp;
            _io.PropertyChanged += _io_PropertyChanged;
            _ioConfig.InputLength.PropertyChanged += InputOutputLength_PropertyChanged;
            _ioConfig.OutputLength.PropertyChanged += InputOutputLength_PropertyChanged;

            // The NameInput and OffsetInput setters call ValidateCaller, so the rules must be
            // registered before the assignments below.
            addValidationRules(variableNameValidator);
            // The Name setter also pushes the value into NameInput, so the next line changes
            // nothing.
            Name = getNewName(variableNameValidator, DefaultNamePrefix);
            NameInput = Name;
            // Offset is still 0 here, so this sets OffsetInput to "0", which passes the offset
            // rule and runs updateBitRange.
            OffsetInput = Offset.ToString();
            updateBitRange();
            // Attached after the initial assignments, so building a row sends no
            // ModuleNonSettingConfigChanged.
            PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(Name):
                    case nameof(Offset):
                    case nameof(Type):
                    case nameof(Format):
                    case nameof(ConversionInfo):
                        // Sent only for the five listed properties; other changes, such as
                        // CurrentValue updates, are not broadcast.
                        Messenger.Default.Send(new ModuleNonSettingConfigChanged());
                        break;
                    default:
                        break;
                }
            };
        }

        /// <summary>
        /// An IsOp change turns the actual-length check on or off, so the bit range and both flags
        /// are recomputed.
        /// </summary>
        void _io_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IIoModel.IsOp):
                    IsOp = _io.IsOp;
                    updateBitRange();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the expected-length flag is recomputed here; the actual-length flag changes through
        /// updateBitRange when IsOp, Type or Offset changes.
        /// </summary>
        void InputOutputLength_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The property name is matched as a literal string.
                case "ConfigValue":
                    updateIsOutOfExpectedLength();
                    break;
                default:
                    break;
            }
        }

        void addValidationRules(IVariableNameValidator variableNameValidator)
        {
            // Passes the committed Name as the second argument; getNewName passes null there
            // instead.
            Validator.AddRule(nameof(NameInput),
                () => variableNameValidator.ValidateNewName(NameInput, Name)
                );

            // OffsetInputVal is null when OffsetInput does not parse as an int, and that makes
            // this rule fail.
            Validator.AddRule(nameof(OffsetInput),
                () => RuleResultHelper.AssertNotNull(OffsetInputVal)
                );

            // Both errors can be reported at once; the setters of the two flags re-run this rule
            // whenever either flag changes.
            Validator.AddRule(nameof(BitRange),
               () =>
               {
                   var result = new RuleResult();

                   if (IsOutOfActualLength)
                   {
                       result.AddError(LAN.EXCEED_ACTUAL_LENGTH);
                   }
                   if (IsOutOfExpectedLength)
                   {
                       result.AddError(LAN.EXCEED_EXPECTED_LENGTH);
                   }

                   return result;
               }
                );

            // Mirrors IsCurrentValueReadFailed, whose setter re-runs this rule.
            Validator.AddRule(nameof(CurrentValue),
               () =>
               {
                   var result = new RuleResult();

                   if (IsCurrentValueReadFailed)
                   {
                       result.AddError(LAN.READ_FAILED);
                   }

                   return result;
               }
                );
        }

        /// <summary>
        /// Draws names until the validator accepts one; there is no attempt limit. The first four
        /// characters of a GUID string are hex digits, so with prefix "In" a result looks like
        /// "In_3fa0", and only 16^4 suffixes exist per prefix.
        /// </summary>
        static string getNewName(IVariableNameValidator variableNameValidator, string prefix)
        {
            string result;
            do
            {
                var uniqueNumber = Guid.NewGuid().ToString().Substring(0, 4);
                result = $"{prefix}_{uniqueNumber}";
            } while (!variableNameValidator.ValidateNewName(result, null).IsValid);

            return result;
        }
        #endregion

        #region Binadable Properties

        /// <summary>
        /// Builds a new sequence of one BindingItem per IoDataType member on each read.
        /// </summary>
        public static IEnumerable<BindingItem> IoDataTypeValues
        {
            get
            {
                return Enum.GetValues(typeof(IoDataType)).Cast<IoDataType>().Select(a => a.ToBindingItem());
            }
        }

        bool isOp;
        /// <summary>
        /// Only the constructor and the I/O model handler change this value, because the setter is
        /// private.
        /// </summary>
        public bool IsOp
        {
            get
            {
                return isOp;
            }
            private set
            {
                if (isOp == value)
                {
                    return;
                }
                isOp = value;
                // Raised here because the format permission depends on IsOp.
                RaisePropertyChanged(nameof(IsUserAllowedToChangeNumberFormat));
                RaisePropertyChanged(nameof(IsOp));
            }
        }

        /// <summary>
        /// True only for ops whose type is not Single or Double and that have no value conversion;
        /// Boolean passes the type test.
        /// </summary>
        public bool IsUserAllowedToChangeNumberFormat
        {
            get
            {
                return IsOp &&
                    Type != IoDataType.Single &&
                    Type != IoDataType.Double &&
                    ConversionInfo.Type == ValueConversionType.None;
            }
        }

        /// <summary>
        /// Null when no conversion is set, so no tooltip is shown.
        /// </summary>
        public string FormatCellTooltip
        {
            get
            {
                if (ConversionInfo.Type != ValueConversionType.None)
                {
                    return LAN.DECIMAL_ONLY_WHEN_VALUE_CONVERTED;
                }
                return null;
            }
        }

        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            // Pushing the value into NameInput keeps the edit box in sync; NameInput then sets
            // Name back to the same value, and the equality check stops the loop.
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(nameof(Name));
                NameInput = _name;
            }
        }

        public Array IoDataTypes
        {
            get
            {
                return Enum.GetValues(typeof(IoDataType));
            }
        }

        IoDataType _type;
        public IoDataType Type
        {
            get
            {
                return _type;
            }
            // Raises every property derived from the type, then applies the type's constraints and
            // recalculates the bit range.
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                RaisePropertyChanged(nameof(IsNumerciType));
                RaisePropertyChanged(nameof(TypeBindingItem));
                RaisePropertyChanged(nameof(TypeSortSequence));
                RaisePropertyChanged(nameof(BitSize));
                RaisePropertyChanged(nameof(OffsetUnit));
                RaisePropertyChanged(nameof(BitCountPerOffsetUnit));
                RaisePropertyChanged(nameof(Type));
                // Float types can only be shown in decimal, so the format is forced.
                if (_type == IoDataType.Single || _type == IoDataType.Double)
                {
                    Format = NumberFormat.Decimal;
                }
                else if (Type == IoDataType.Boolean)
                {
                    // Boolean variables cannot be converted, so any conversion is cleared; that
                    // setter raises its own notifications.
                    ConversionInfo = new ValueConversionInfo(0, 0, 0, 0, ValueConversionType.None);
                }
                // Both the bit size and the offset unit may change with the type. For example,
                // offset 3 means bit 3 for Boolean but byte 3 for an integer type.
                updateBitRange();
                RaisePropertyChanged(nameof(IsUserAllowedToChangeNumberFormat));
            }
        }

        public bool IsNumerciType
        {
            get
            {
                return Type != IoDataType.Boolean;
            }
        }

        public BindingItem TypeBindingItem
        {
            get
            {
                return Type.ToBindingItem();
            }
            // value.Value is cast straight to IoDataType, so the item must come from
            // IoDataTypeValues or hold the same values.
            set
            {
                if(EqualityComparer<BindingItem>.Default.Equals(TypeBindingItem, value))
                {
                    return;
                }
                Type = (IoDataType)value.Value;
                RaisePropertyChanged(nameof(TypeBindingItem));
            }
        }


        /// <summary>
        /// Gives a fixed order for sorting by type that is not the enum's declaration order; an
        /// unlisted type shows a dialogue from the getter and sorts with Boolean at 0.
        /// </summary>
        public int TypeSortSequence
        {
            get
            {
                switch (Type)
                {
                    case IoDataType.Boolean:
                        return 0;
                    case IoDataType.Double:
                        return 1;
                    case IoDataType.UInt16:
                        return 2;
                    case IoDataType.UInt32:
                        return 3;
                    case IoDataType.UInt64:
                        return 4;
                    case IoDataType.Int8:
                        return 5;
                    case IoDataType.Int16:
                        return 6;
                    case IoDataType.Single:
                        return 7;
                    case IoDataType.Int64:
                        return 8;
                    case IoDataType.UInt8:
                        return 9;
                    case IoDataType.Int32:
                        return 10;
                    case IoDataType.Int24:
                        return 11;
                    case IoDataType.UInt24:
                        return 12;
                    default:
                        MessageBoxService.ShowDialogue("Do not support selected type");
                        return 0;
                }
            }
        }

        /// <summary>
        /// Starts with no conversion and all coefficients at zero.
        /// </summary>
        ValueConversionInfo _conversionInfo = new ValueConversionInfo(0, 0, 0, 0, ValueConversionType.None);

        public ValueConversionInfo ConversionInfo
        {
            get
            {
                return _conversionInfo;
            }
            set
            {
                // Uses object.Equals, so equality follows ValueConversionInfo's own Equals.
                if (Equals(_conversionInfo, value))
                {
                    return;
                }

                _conversionInfo = value;
                RaisePropertyChanged(nameof(ValueConversionCommand));
                RaisePropertyChanged(nameof(ConversionInfo));
                // Any active conversion forces decimal display; turning the conversion off leaves
                // the format as it is.
                if (_conversionInfo.Type != ValueConversionType.None)
                {
                    Format = NumberFormat.Decimal;
                }
                RaisePropertyChanged(nameof(IsUserAllowedToChangeNumberFormat));
                RaisePropertyChanged(nameof(FormatCellTooltip));
            }
        }

        /// <summary>
        /// Read from the TypeLengthAttribute on the enum member.
        /// </summary>
        public int BitSize => Type.GetEnumAttribute<TypeLengthAttribute>().BitLength;

        int _offset;
        /// <summary>
        /// Counted in OffsetUnit units, so the same number means bits for Boolean and bytes for
        /// every other type.
        /// </summary>
        public int Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                if (_offset == value)
                {
                    return;
                }

                _offset = value;
                RaisePropertyChanged(nameof(Offset));
                updateBitRange();
                // Keeps the edit box showing the accepted offset.
                OffsetInput = _offset.ToString();
            }
        }

        public IoVarOffsetUnit OffsetUnit
        {
            get
            {
                if (Type == IoDataType.Boolean)
                {
                    return IoVarOffsetUnit.Bit;
                }
                else
                {
                    return IoVarOffsetUnit.Byte;
                }
            }
        }

        /// <summary>
        /// Read from the TypeLengthAttribute on the IoVarOffsetUnit member.
        /// </summary>
        int BitCountPerOffsetUnit => OffsetUnit.GetEnumAttribute<TypeLengthAttribute>().BitLength;

        #region Value Conversion

        GalaSoft.MvvmLight.Command.RelayCommand _valueConversionCommand;
        /// <summary>
        /// Created once on first access and then reused.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ValueConversionCommand
        {
            get
            {
                return _valueConversionCommand ?? (_valueConversionCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    var dialogue = new ValueConversionDialogue();

                    // The dialogue starts from the current conversion values.
                    var vm = new ValueConversionDialogueVM(ConversionInfo.A, ConversionInfo.B, ConversionInfo.Min, ConversionInfo.Max, ConversionInfo.Type);
                    dialogue.DataContext = vm;

                    dialogue.Owner = System.Windows.Application.Current.MainWindow;
                    // ShowDialog blocks until the modal dialogue closes; the main window is its
                    // owner.
                    dialogue.ShowDialog();

                    if (vm.IsOK)
                    {
                        // An empty field in the dialogue becomes 0.
                        var conversionInfo = new ValueConversionInfo(
                            vm.CoefficientAInputVal ?? 0,
                            vm.ConstantBInputVal ?? 0,
                            vm.MinInputVal ?? 0,
                            vm.MaxInputVal ?? 0,
                            vm.ConversionType);

                        // Assigns only when something changed, so an unchanged OK sends no
                        // notifications and no module change message.
                        if (!ConversionInfo.Equals(conversionInfo))
                        {
                            ConversionInfo = conversionInfo;
                        }
                    }
                }));
            }
        }
        #endregion

        #region Format

        NumberFormat format;
        public NumberFormat Format
        {
            get { return format; }
            set
            {
                if (format == value)
                {
                    return;
                }
                format = value;
                // Raised so that bound combo boxes follow changes made in code, such as the forced
                // decimal format.
                RaisePropertyChanged(nameof(FormatBindingItem));
                RaisePropertyChanged(nameof(Format));
            }
        }

        public BindingItem FormatBindingItem
        {
            get { return Format.ToBindingItem(); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(FormatBindingItem, value))
                {
                    return;
                }
                // Casts value.Value straight to NumberFormat.
                Format = (NumberFormat)value.Value;
                RaisePropertyChanged(nameof(FormatBindingItem));
            }
        }
        #endregion

        #region Current Value

        string currentValue;
        public string CurrentValue
        {
            get
            {
                return currentValue;
            }
            // Subclasses write this from UpdateCurrentValue; the sort key is raised with it.
            protected set
            {
                if (string.Equals(currentValue, value))
                {
                    return;
                }
                currentValue = value;
                RaisePropertyChanged(nameof(CurrentValueSortSequence));
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        /// <summary>
        /// Gives numeric sorting for the current value column; a failed read or an empty value
        /// sorts last as Double.MaxValue.
        /// </summary>
        public double CurrentValueSortSequence
        {
            get
            {
                if (IsCurrentValueReadFailed)
                {
                    return Double.MaxValue;
                }

                if(string.IsNullOrEmpty(CurrentValue))
                {
                    return Double.MaxValue;
                }

                // Parsing uses the current culture. A non-numeric CurrentValue, such as one in a
                // hex format, sorts after all numeric values.
                double parsedValue;
                if (!double.TryParse(CurrentValue, out parsedValue))
                {
                    return Double.MaxValue;
                }
                return parsedValue;
            }
        }

        /// <summary>
        /// Subclasses read the live value here and set CurrentValue and IsCurrentValueReadFailed.
        /// </summary>
        public abstract void UpdateCurrentValue();

        #endregion

        BitRange bitRange;
        /// <summary>
        /// Set only by updateBitRange and holds inclusive start and end bits.
        /// </summary>
        public BitRange BitRange
        {
            get
            {
                return bitRange;
            }
            private set
            {
                if (Equals(bitRange, value))
                {
                    return;
                }
                bitRange = value;
                RaisePropertyChanged(nameof(BitRange));
            }
        }

        #region IsOutOfExpectedLength
        bool _isOutOfExpectedLength;
        public bool IsOutOfExpectedLength
        {
            get
            {
                return _isOutOfExpectedLength;
            }
            // Re-runs the BitRange rule so the view's error state follows the flag.
            set
            {
                if (_isOutOfExpectedLength == value)
                {
                    return;
                }

                _isOutOfExpectedLength = value;
                RaisePropertyChanged(nameof(IsOutOfExpectedLength));
                Validator.Validate(nameof(BitRange));
            }
        }
        #endregion

        #region IsOutOfActualLength
        bool _isOutOfActualLength;
        public bool IsOutOfActualLength
        {
            get
            {
                return _isOutOfActualLength;
            }
            // Re-runs the BitRange rule in the same way as the expected-length flag.
            set
            {
                if (_isOutOfActualLength == value)
                {
                    return;
                }

                _isOutOfActualLength = value;
                RaisePropertyChanged(nameof(IsOutOfActualLength));
                Validator.Validate(nameof(BitRange));
            }
        }
        #endregion

        #region IsCurrentValueReadFailed
        bool _isFailedToReadCurrentValue;
        public bool IsCurrentValueReadFailed
        {
            get
            {
                return _isFailedToReadCurrentValue;
            }
            // Updates the sort key, because a failed read sorts last, and re-runs the CurrentValue
            // rule.
            set
            {
                if (_isFailedToReadCurrentValue == value)
                {
                    return;
                }

                _isFailedToReadCurrentValue = value;
                RaisePropertyChanged(nameof(CurrentValueSortSequence));
                RaisePropertyChanged(nameof(IsCurrentValueReadFailed));
                Validator.Validate(nameof(CurrentValue));
            }
        }
        #endregion

        #region User Changable Properties

        #region NameInput
        string _nameInput;
        public string NameInput
        {
            get
            {
                return _nameInput;
            }
            // Holds the raw text; Name takes the text only when the NameInput rule passes, so Name
            // always keeps the last accepted name.
            set
            {
                if (string.Equals(_nameInput, value))
                {
                    return;
                }

                _nameInput = value;
                RaisePropertyChanged(nameof(NameInput));

                if (Validator.ValidateCaller(nameof(NameInput)).IsValid)
                {
                    Name = _nameInput;
                }
            }
        }
        #endregion

        #region OffsetInput
        string _offsetInput;
        public string OffsetInput
        {
            get
            {
                return _offsetInput;
            }
            // Holds the raw text; Offset takes the value only when the offset rule passes.
            set
            {
                if (string.Equals(_offsetInput, value))
                {
                    return;
                }

                _offsetInput = value;
                RaisePropertyChanged(nameof(OffsetInputVal));
                RaisePropertyChanged(nameof(OffsetInput));

                if (Validator.ValidateCaller(nameof(OffsetInput)).IsValid)
                {
                    Offset = OffsetInputVal.Value;
                    // Also runs when the parsed offset equals the current one, where the Offset
                    // setter returns early; this keeps the flags current, for example after
                    // construction.
                    updateBitRange();
                }
            }
        }

        /// <summary>
        /// Null when OffsetInput does not parse.
        /// </summary>
        int? OffsetInputVal => OffsetInput.ToInt();

        #endregion
        #region IEditableObject

        public void BeginEdit()
        {

        }

        public void EndEdit()
        {

        }

        /// <summary>
        /// The edit is committed on cancel. When the input is invalid, the input is reset to the
        /// last accepted value.
        /// </summary>
        public void CancelEdit()
        {
            Name_doneEditing();
            Offset_doneEditing();
        }
        
        /// <summary>
        /// GetResult reads the stored rule result without running the rule again.
        /// </summary>
        void Name_doneEditing()
        {
            if(Validator.GetResult(nameof(NameInput)).IsValid)
            {
                Name = NameInput;
            }
            else
            {
                MessageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                // The field is written directly, like the offset path, so ValidateCaller does not
                // run; re-validating afterwards clears the error for the restored name.
                _nameInput = Name;
                RaisePropertyChanged(nameof(NameInput));
                Validator.Validate(nameof(NameInput));
            }
        }

        void Offset_doneEditing()
        {
            if (Validator.GetResult(nameof(OffsetInput)).IsValid)
            {
                // Reached only when the stored offset result is valid, so OffsetInputVal has a
                // value here.
                Offset = OffsetInputVal.Value;
            }
            else
            {
                MessageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                // The field is written directly so that ValidateCaller does not run again.
                _offsetInput = Offset.ToString();
                RaisePropertyChanged(nameof(OffsetInput));
                Validator.Validate(nameof(OffsetInput));
            }
        }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Detaches the three handlers attached in the constructor.
        /// </summary>
        public void Dispose()
        {
            _io.PropertyChanged -= _io_PropertyChanged;
            _ioConfig.InputLength.PropertyChanged -= InputOutputLength_PropertyChanged;
            _ioConfig.OutputLength.PropertyChanged -= InputOutputLength_PropertyChanged;
        }

        /// <summary>
        /// Converts the offset into an inclusive bit range. If the Byte unit has 8 bits, a 16-bit
        /// type at offset 3 covers bits 24 to 39, so it needs a length of at least 40 bits.
        /// </summary>
        void updateBitRange()
        {
            var startBit = Offset * BitCountPerOffsetUnit;
            var endBit = startBit + BitSize - 1;
            BitRange = new BitRange(startBit, endBit);

            updateIsOutOfExpectedLength();
            // Casting to long makes the unsigned length and the signed bit index compare as signed
            // 64-bit values; for a non-op the flag is always false.
            IsOutOfActualLength = IsOp ? (long)ActualLength < BitRange.EndBit + 1 : false;
        }

        void updateIsOutOfExpectedLength()
        {
            IsOutOfExpectedLength = (long)ExpectedLength < BitRange.EndBit + 1;
        }

        /// <summary>
        /// Converts the value, then formats the result as digits with ToPureDigits.
        /// </summary>
        protected string ConvertedValueDecimalString(double value)
        {
            return PositiveDirectionConversion(value).ToPureDigits();
        }

        /// <summary>
        /// None returns the value unchanged. MinToMax maps the type's full range linearly onto Min
        /// to Max. Any other conversion type applies A * value + B. For example, if MinValue() and
        /// MaxValue() give 0 and 255 and the range is 0 to 100, a raw 51 becomes 100 * 51 / 255 =
        /// 20.
        /// </summary>
        protected double PositiveDirectionConversion(double value)
        {
            double returnValue;
            if (ConversionInfo.Type == ValueConversionType.None)
            {
                returnValue = value;
            }
            else
            if (ConversionInfo.Type == ValueConversionType.MinToMax)
            {
                var ioMaxValue = Type.MaxValue();
                var ioMinValue = Type.MinValue();
                var domainRange = (ioMaxValue - ioMinValue);
                returnValue = (ConversionInfo.Max - ConversionInfo.Min) * (value - ioMinValue) / domainRange + ConversionInfo.Min;
            }
            else
            {
                returnValue = ConversionInfo.A * value + ConversionInfo.B;
            }
            return returnValue;
        }

        /// <summary>
        /// Inverse of PositiveDirectionConversion, but here AxPlusB and MinToMax are tested
        /// explicitly and every other type, None included, returns the value unchanged. With the
        /// same range, 20 maps back to 20 * 255 / 100 + 0 = 51.
        /// </summary>
        protected double NegativeDirectionConversion(double value)
        {
            double returnValue;
            if (ConversionInfo.Type == ValueConversionType.AxPlusB)
            {
                returnValue = (value - ConversionInfo.B) / ConversionInfo.A;
            }
            else
            if (ConversionInfo.Type == ValueConversionType.MinToMax)
            {
                var ioMaxValue = Type.MaxValue();
                var ioMinValue = Type.MinValue();
                var domainRange = (ioMaxValue - ioMinValue);
                var codomainRange = (ConversionInfo.Max - ConversionInfo.Min);

                returnValue = (value - ConversionInfo.Min) * domainRange / codomainRange + ioMinValue;
            }
            else
            {
                returnValue = value;
            }

            return returnValue;
        }
    }
}
