/*
 * Acts as the abstract view model base for one I/O variable on a slave, with a name, data type,
 * byte or bit offset, number format and current value. Name and offset are edited as text inputs,
 * and each is committed to the real property only when its validation rule passes. From type and
 * offset the class derives a bit range and flags whether it exceeds the configured expected length
 * or, while online, the actual length. It also re-checks both flags when the I/O model's online
 * state or the configured input/output lengths change. Subclasses supply the name prefix, both
 * lengths and the reading of the current value, and Dispose removes the event subscriptions added
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using KsLanguage;
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public abstract class InputOutputVarBase : ValidatableViewModelBase, IInputOutputVarBase, IEditableObject, IDisposable
    {
        /// <summary>
        /// Both references are kept so Dispose can unsubscribe the same handlers that the
        /// constructor attached.
        /// </summary>
        protected IIoModel _io = null;
        protected IIoConfig _ioConfig = null;

        /// <summary>
        /// Offers every IoDataType as a binding item, in enum declaration order.
        /// </summary>
        public static IEnumerable<BindingItem> IoDataTypeValues
        {
            get { return Enum.GetValues(typeof(IoDataType)).Cast<IoDataType>().Select(d => d.ToBindingItem()); }
        }

        /// <summary>
        /// Validation rules must exist before Name and NameInput are assigned, because the
        /// NameInput setter validates through them. updateBitRange runs last so the range and both
        /// length flags reflect the default type and the offset 0.
        /// </summary>
        public InputOutputVarBase(IIoModel io, IIoConfig ioConfig, ISlaves slaves)
        {
            _io = io;
            _ioConfig = ioConfig;

            IsOnline = _io.IsOnline;
            _io.PropertyChanged += _io_PropertyChanged;
            _ioConfig.InputLength.PropertyChanged += InputOutputLength_PropertyChanged;
            _ioConfig.OutputLength.PropertyChanged += InputOutputLength_PropertyChanged;

            addValidationRules(slaves);

            // Setting Name also copies it into NameInput through the Name setter, so the
            // assignment on the next line finds the value unchanged and returns early.
            Name = getNewName(slaves, DefaultNamePrefix);
            NameInput = Name;
            OffsetInput = Offset.ToString();

            updateBitRange();
        }

        /// <summary>
        /// Going online or offline changes whether the actual-length check applies, so the bit
        /// range and both flags are recomputed.
        /// </summary>
        private void _io_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOnline")
            {
                IsOnline = _io.IsOnline;
                updateBitRange();
            }
        }

        /// <summary>
        /// A change to either configured length only affects the expected-length check, so only
        /// that flag is refreshed.
        /// </summary>
        private void InputOutputLength_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConfigValue")
            {
                updateIsOutOfExpectedLength();
            }
        }

        #region Validation
        protected abstract string DefaultNamePrefix { get; }

        /// <summary>
        /// 변수가 할당할 수 있는 최대 메모리 크기이며 비트 단위이다.
        /// </summary>
        protected abstract uint ExpectedLength { get; }

        /// <summary>
        /// Online 상에서 확정된 변수가 할당한 실제 메모리 크기이며 비트단위이다.
        /// </summary>
        protected abstract uint ActualLength { get; }

        private void addValidationRules(ISlaves slaves)
        {
            // NameInput
            Validator.AddRule("NameInput", () => VarNameValidator.ValidateNewNameForVariable(NameInput, Name, slaves.GetAllVarNames()));

            // OffsetInput
            Validator.AddRule("OffsetInput", () => OffsetInputVal.AssertNotNull());

            // BitRange
            Validator.AddRule("BitRange", () =>
            {
                RuleResult result = new RuleResult();

                if (IsOutOfActualLength)
                {
                    result.AddError(LAN.EXCEED_ACTUAL_LENGTH);
                }

                if (IsOutOfExpectedLength)
                {
                    result.AddError(LAN.EXCEED_EXPECTED_LENGTH);
                }

                return result;
            });

            // CurrentValue
            Validator.AddRule("CurrentValue", () =>
            {
                RuleResult result = new RuleResult();

                if (IsCurrentValueReadFailed)
                {
                    result.AddError(LAN.READ_FAILED);
                }

                return result;
            });
        }

        /// <summary>
        /// Appends the first four characters of a new GUID to the prefix, for example
        /// "Prefix_3fa8", and retries until the validator accepts the name against every existing
        /// variable name. Null is passed as the current name because the variable has none yet.
        /// </summary>
        private static string getNewName(ISlaves slaves, string prefix)
        {
            string newName;
            do
            {
                string randomText = Guid.NewGuid().ToString().Substring(0, 4);
                newName = string.Format("{0}_{1}", prefix, randomText);
            }
            while (!VarNameValidator.ValidateNewNameForVariable(newName, null, slaves.GetAllVarNames()).IsValid);

            return newName;
        }
        #endregion

        #region IsOnline
        private bool _isOnline = false;
        public bool IsOnline
        {
            get { return _isOnline; }
            // The number-format permission depends on IsOnline, so it is re-raised here too.
            private set
            {
                if (_isOnline == value) { return; }

                _isOnline = value;
                RaisePropertyChanged("IsUserAllowedToChangeNumberFormat");
                RaisePropertyChanged("IsOnline");
            }
        }
        #endregion

        #region IsUserAllowedToChangeNumberFormat
        public bool IsUserAllowedToChangeNumberFormat
        {
            // Format is editable only while online and only for integer and Boolean types. Single
            // and Double are locked because the Type setter forces them to Decimal.
            get { return IsOnline && Type != IoDataType.Single && Type != IoDataType.Double; }
        }
        #endregion

        #region Name
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) { return; }
                _name = value;
                RaisePropertyChanged("Name");

                // Keeps the text input in step with the committed name. The NameInput setter then
                // finds an equal value and does not loop back.
                NameInput = _name;
            }
        }
        #endregion

        #region IoDataTypes
        public System.Array IoDataTypes
        {
            get { return Enum.GetValues(typeof(IoDataType)); }
        }
        #endregion

        #region Type
        private IoDataType _type;

        public IoDataType Type
        {
            get { return _type; }
            // A type change alters the bit size and the offset unit, so every dependent property
            // is raised and the bit range is recomputed. Floating types are switched to Decimal
            // before the permission property is re-raised.
            set
            {
                if (_type == value) { return; }
                _type = value;
                RaisePropertyChanged("TypeBindingItem");
                RaisePropertyChanged("TypeSortSequence");
                RaisePropertyChanged("BitSize");
                RaisePropertyChanged("OffsetUnit");
                RaisePropertyChanged("BitCountPerOffsetUnit");
                RaisePropertyChanged("Type");

                if (_type == IoDataType.Single || _type == IoDataType.Double)
                {
                    Format = NumberFormat.Decimal;
                }
                
                updateBitRange();
                
                RaisePropertyChanged("IsUserAllowedToChangeNumberFormat");
            }
        }
        #endregion

        #region TypeBindingItem
        public BindingItem TypeBindingItem
        {
            get { return Type.ToBindingItem(); }
            set
            {
                if (TypeBindingItem == value) { return; }

                Type = (IoDataType)value.Value;
                RaisePropertyChanged("TypeBindingItem");
            }
        }
        #endregion

        #region TypeSortSequence
        /// <summary>
        /// The ranks follow the alphabetical order of the type names, which gives a stable column
        /// sort. Any other type shows a message and sorts as 0.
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
                    case IoDataType.Int16:
                        return 2;
                    case IoDataType.Int32:
                        return 3;
                    case IoDataType.Int64:
                        return 4;
                    case IoDataType.Single:
                        return 5;
                    case IoDataType.UInt16:
                        return 6;
                    case IoDataType.UInt32:
                        return 7;
                    case IoDataType.UInt64:
                        return 8;
                    default:
                        KMessageBox.Show(Locator.MainWindow, "Do not support selected type");
                        return 0;
                }
            }
        }
        #endregion

        #region BitSize
        public int BitSize
        {
            // The width in bits is read from the TypeLengthAttribute on the current enum member.
            get { return EnumHelper.GetEnumAttribute<TypeLengthAttribute>(Type).Length; }
        }
        #endregion

        #region Offset
        private int _offset;
        public int Offset
        {
            get { return _offset; }
            set
            {
                if (_offset == value) { return; }
                _offset = value;
                RaisePropertyChanged("Offset");

                updateBitRange();
                // Writes the value back as canonical text, so an input such as "007" is shown as
                // "7" once committed.
                OffsetInput = _offset.ToString();
            }
        }
        #endregion

        #region OffsetUnit
        public IoVarOffsetUnit OffsetUnit
        {
            get
            {
                // Boolean variables are addressed by bit and all other types by byte, which is why
                // the Type setter raises OffsetUnit.
                return Type.Equals(IoDataType.Boolean) ? IoVarOffsetUnit.Bit : IoVarOffsetUnit.Byte;
            }
        }
        #endregion

        #region BitCountPerOffsetUnit
        /// <summary>
        /// Gives the bits in one offset unit, taken from the TypeLengthAttribute on the unit's enum
        /// member. updateBitRange multiplies the offset by it.
        /// </summary>
        private int BitCountPerOffsetUnit
        {
            get { return EnumHelper.GetEnumAttribute<TypeLengthAttribute>(OffsetUnit).Length; }
        }
        #endregion

        #region Format
        private NumberFormat _format;
        public NumberFormat Format
        {
            get { return _format; }
            set
            {
                if (_format == value) { return; }
                _format = value;
                RaisePropertyChanged("FormatBindingItem");
                RaisePropertyChanged("Format");
            }
        }
        #endregion

        #region FormatBindingItem
        public BindingItem FormatBindingItem
        {
            get { return Format.ToBindingItem(); }
            set
            {
                if (FormatBindingItem == value) { return; }

                this.Format = (NumberFormat)value.Value;
                RaisePropertyChanged("FormatBindingItem");
            }
        }
        #endregion

        #region CurrentValue
        private string _currentValue;

        public string CurrentValue
        {
            get { return _currentValue; }
            protected set
            {
                if (string.Equals(_currentValue, value)) { return; }

                _currentValue = value;
                RaisePropertyChanged("CurrentValueSortSequence");
                RaisePropertyChanged("CurrentValue");
            }
        }
        /// <summary>
        /// A failed read or an empty value sorts as double.MaxValue, after every real number in an
        /// ascending sort. Otherwise the text is parsed with the current culture.
        /// </summary>
        public double CurrentValueSortSequence
        {
            get
            {
                if (IsCurrentValueReadFailed) { return double.MaxValue; }
                if (string.IsNullOrEmpty(CurrentValue)) { return double.MaxValue; }

                return double.Parse(CurrentValue);
            }
        }

        /// <summary>
        /// Subclasses read the value, set CurrentValue and set IsCurrentValueReadFailed.
        /// </summary>
        public abstract System.Threading.Tasks.Task UpdateCurrentValue();
        #endregion

        #region BitRange
        private BitRange _bitRange;

        public BitRange BitRange
        {
            get { return _bitRange; }
            private set
            {
                if (AppUtil.AreValuesEqual(_bitRange, value)) { return; }

                _bitRange = value;
                RaisePropertyChanged("BitRange");
            }
        }
        #endregion

        #region IsOutOfExpectedLength
        private bool _isOutOfExpectedLength = false;
        public bool IsOutOfExpectedLength
        {
            get { return _isOutOfExpectedLength; }
            // Each change re-runs the combined "BitRange" rule so the shown errors follow the
            // flag.
            set
            {
                if (_isOutOfExpectedLength == value) { return; }

                _isOutOfExpectedLength = value;
                RaisePropertyChanged("IsOutOfExpectedLength");

                Validator.Validate("BitRange");
            }
        }
        #endregion

        #region IsOutOfActualLength
        private bool _isOutOfActualLength = false;

        public bool IsOutOfActualLength
        {
            get { return _isOutOfActualLength; }
            set
            {
                if (_isOutOfActualLength == value) { return; }

                _isOutOfActualLength = value;
                RaisePropertyChanged("IsOutOfActualLength");

                Validator.Validate("BitRange");
            }
        }
        #endregion

        #region IsCurrentValueReadFailed
        private bool _isFailedToReadCurrentValue = false;

        public bool IsCurrentValueReadFailed
        {
            get { return _isFailedToReadCurrentValue; }
            set
            {
                // Both the sort key and the "CurrentValue" rule depend on this flag, so each is
                // refreshed when it flips.
                if (_isFailedToReadCurrentValue == value) { return; }

                _isFailedToReadCurrentValue = value;
                RaisePropertyChanged("CurrentValueSortSequence");
                RaisePropertyChanged("IsCurrentValueReadFailed");

                Validator.Validate("CurrentValue");
            }
        }
        #endregion

        #region NameInput
        private string _nameInput;

        public string NameInput
        {
            get { return _nameInput; }
            set
            {
                if (string.Equals(_nameInput, value)) { return; }
                _nameInput = value;
                RaisePropertyChanged("NameInput");

                // Invalid text stays in NameInput with its validation error, while Name keeps the
                // last valid value.
                if (Validator.ValidateCaller("NameInput").IsValid)
                {
                    Name = _nameInput;
                }
            }
        }
        #endregion

        #region OffsetInput
        private string _offsetInput;

        public string OffsetInput
        {
            get { return _offsetInput; }
            set
            {
                if (string.Equals(_offsetInput, value)) { return; }

                _offsetInput = value;
                RaisePropertyChanged("OffsetInputVal");
                RaisePropertyChanged("OffsetInput");

                // Commits only text that parses to an integer. The Offset setter then recomputes
                // the range and rewrites OffsetInput in canonical form.
                if (Validator.ValidateCaller("OffsetInput").IsValid)
                {
                    Offset = OffsetInputVal.Value;
                    updateBitRange();
                }
            }
        }
        #endregion

        #region OffsetInputVal
        private int? OffsetInputVal
        {
            // Returns null when the text is not an integer, which is what the "OffsetInput" rule
            // rejects.
            get { return OffsetInput.ToInt(); }
        }
        #endregion

        #region Edit Control
        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
        }

        /// <summary>
        /// When the grid cancels a row edit, each pending input is either committed, if valid, or
        /// reverted to the committed value after a message.
        /// </summary>
        public void CancelEdit()
        {
            Name_doneEditing();
            Offset_doneEditing();
        }

        private void Name_doneEditing()
        {
            if (Validator.GetResult("NameInput").IsValid)
            {
                Name = NameInput;
            }
            else
            {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                // Writes the backing field directly so the NameInput setter does not validate and
                // commit again. The property is raised and re-validated by hand to clear the
                // error.
                _nameInput = Name;
                RaisePropertyChanged("NameInput");
                Validator.Validate("NameInput");
            }
        }

        private void Offset_doneEditing()
        {
            if (Validator.GetResult("OffsetInput").IsValid)
            {
                Offset = OffsetInputVal.Value;
            }
            else
            {
                KMessageBox.Show(Locator.MainWindow, LAN.INPUT_VAL_NOT_VALID);
                // Restores the text of the committed offset without going through the setter, then
                // raises both dependent properties and re-validates.
                _offsetInput = Offset.ToString();
                RaisePropertyChanged("OffsetInputVal");
                RaisePropertyChanged("OffsetInput");
                Validator.Validate("OffsetInput");
            }
        }
        #endregion

        /// <summary>
        /// Removes the three handlers the constructor added, so the shared I/O model and its
        /// configuration stop referencing this instance.
        /// </summary>
        public void Dispose()
        {
            _io.PropertyChanged -= _io_PropertyChanged;
            _ioConfig.InputLength.PropertyChanged -= InputOutputLength_PropertyChanged;
            _ioConfig.OutputLength.PropertyChanged -= InputOutputLength_PropertyChanged;
        }

        /// <summary>
        /// Bits run from offset times unit width through start plus size minus one. For example,
        /// offset 2 in a unit of 8 bits with a 16-bit type gives bits 16 to 31. That span exceeds a
        /// length only when the length is below 32, that is EndBit + 1.
        /// </summary>
        private void updateBitRange()
        {
            int startBit = Offset * BitCountPerOffsetUnit;
            int endBit = startBit + BitSize - 1;
            BitRange = new BitRange(startBit, endBit);

            updateIsOutOfExpectedLength();
            // Offline there is no actual length to compare against, so the flag is cleared.
            IsOutOfActualLength = IsOnline ? (ActualLength < BitRange.EndBit + 1) : false;
        }

        private void updateIsOutOfExpectedLength()
        {
            IsOutOfExpectedLength = ExpectedLength < BitRange.EndBit + 1;
        }
    }
}
