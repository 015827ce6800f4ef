/*
 * Lets a user enter a numeric SDO value for a fixed object index and subindex and write it to a
 * module. Typed text lands in SdoValueTextInput and is checked by a validator rule that calls
 * SdoInitCommand.ValidateValueInput with the current Type and Format. Only text that passes is
 * copied into SdoValue, which WriteSdoCommand hands to SdoHelper.Write. A PropertyChanged handler
 * re-runs the check whenever Type or Format changes, and sets SdoValue to null if the text no
 * longer passes. Type drives Format, the offered formats and the range text, so its setter raises
 * notifications for all of them.
 */
namespace KsTuning
{
    using SdoDataFormat = RennoLix.KINGSTAR.ProjectLoader.SdoDataFormat;
    using SdoStringEncoding = RennoLix.KINGSTAR.ProjectLoader.SdoStringEncoding;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ESIBase;

    using GalaSoft.MvvmLight.Command;

    using RennoLix.KINGSTAR.AppCore;
    using RennoLix.KINGSTAR.Base.Class;
    using RennoLix.KINGSTAR.TuningCore;

    /// <summary>
    /// sdo numeric 读写
    /// </summary>
    public class SdoNumericWriterVM : ValidatableViewModel
    {
        /// <summary>
        /// Target of every write, passed straight to SdoHelper.Write together with the message box
        /// service.
        /// </summary>
        private readonly IModule _module;

        private readonly IKMessageBoxService _messageBoxService;
        /// <summary>
        /// Starts at default(SdoDataFormat), the enum's zero value, until the Type rules or the
        /// user set it.
        /// </summary>
        private SdoDataFormat _format;
        private ushort _index;

        private byte _subindex;

        /// <summary>
        /// Last text that passed validation. This is what gets written, and it is null until valid
        /// text arrives.
        /// </summary>
        private string _value;

        private string _sdoValueTextInput;

        private RelayCommand _writeSdoCommand;

        /// <summary>
        /// If the constructor receives Int32, the Type setter returns early. The Format fallback
        /// rules then never run, and Format keeps its zero value.
        /// </summary>
        private SdoDataType _type = SdoDataType.Int32;

        public SdoNumericWriterVM(IModule module, ushort index, byte subindex, SdoDataType type, IKMessageBoxService messageBoxService)
        {
            _module = module;
            _messageBoxService = messageBoxService;
            // Index, subindex and type are assigned before the validator rule and the handler
            // exist, so these first assignments trigger no validation.
            SdoObjectIndex = index;
            SdoSubIndex = subindex;
            Type = type;
            // The lambda reads Type and Format when validation runs, so the rule always checks
            // against the current settings.
            this.Validator.AddRule(nameof(SdoValueTextInput), () => SdoInitCommand.ValidateValueInput(SdoValueTextInput, Type, this.Format, true));
            this.PropertyChanged += (s, e) =>
                {
                    switch (e.PropertyName)
                    {
                        case nameof(this.Type):
                        case nameof(this.Format):
                            // When the text fails under the new settings, SdoValue is set to null
                            // rather than keeping a value checked against the old ones.
                            this.SdoValue = this.Validator.ValidateCaller(nameof(this.SdoValueTextInput)).IsValid ? this.SdoValueTextInput : null;
                            break;
                    }
                };
        }

        /// <summary>
        /// datatype
        /// </summary>
        public SdoDataType Type
        {
            get => _type;

            set
            {
                if (_type == value)
                {
                    return;
                }

                // ByteArray is only accepted in Decimal format, and every other type only in
                // Decimal or Hexadecimal. Any other format, such as String, falls back to Decimal.
                if (value == SdoDataType.ByteArray)
                {
                    // Format changes before _type is stored, so the handler's run for Format still
                    // sees the old type. The Type notification at the end triggers the run that
                    // uses the new one.
                    this.Format = SdoDataFormat.Decimal;
                }
                else if (this.Format != SdoDataFormat.Decimal && this.Format != SdoDataFormat.Hexadecimal)
                {
                    this.Format = SdoDataFormat.Decimal;
                }

                _type = value;

                // Each of these is computed from Type, so they are announced only after _type
                // holds the new value.
                this.RaisePropertyChanged(nameof(this.TypeBindingItem));
                this.RaisePropertyChanged(nameof(this.IsUserAllowedToChangeDataFormat));
                this.RaisePropertyChanged(nameof(this.DataRange));
                this.RaisePropertyChanged(nameof(this.SdoDataFormatValues));

                this.RaisePropertyChanged(nameof(this.Type));
            }
        }

        public BindingItem TypeBindingItem
        {
            get
            {
                return this.Type.ToBindingItem();
            }

            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(this.TypeBindingItem, value))
                {
                    return;
                }

                // value must not be null. Its Value is cast straight to SdoDataType, and the Type
                // setter then applies its Format rules.
                this.Type = (SdoDataType)value.Value;
                this.RaisePropertyChanged(nameof(this.TypeBindingItem));
            }
        }

        /// <summary>
        /// False for ByteArray, whose format the Type setter forces to Decimal, and for String.
        /// </summary>
        public bool IsUserAllowedToChangeDataFormat
        {
            get
            {
                // String is never offered by SdoDataTypeValues, so it can only arrive through the
                // constructor.
                return this.Type != SdoDataType.ByteArray && this.Type != SdoDataType.String;
            }
        }

        /// <summary>
        /// 支持的类型
        /// </summary>
        public static IEnumerable<BindingItem> SdoDataTypeValues
        {
            get
            {
                // String is left out of the choices, so a user cannot select a type that has no
                // numeric range.
                return Enum.GetValues(typeof(SdoDataType)).Cast<SdoDataType>().Where(a => a != SdoDataType.String).Select(a => a.ToBindingItem());
            }
        }

        public string DataRange
        {
            get
            {
                // ByteArray has no numeric range to show, so the text is empty.
                if (Type == SdoDataType.ByteArray)
                {
                    return string.Empty;
                }

                // Bounds come from the type's MinValue and MaxValue extensions and are joined
                // below as "min - max".
                var maxValue = Type.MaxValue().ToString();
                var minValue = Type.MinValue().ToString();
                // Hex bounds are padded to the type's byte length. Every other type must report
                // a length, or reading .Value on the empty nullable throws.
                if (this.Format == SdoDataFormat.Hexadecimal)
                {
                    minValue = HexDecConverter.DecimalToHex(minValue, Type.GetByteLength().Value);
                    maxValue = HexDecConverter.DecimalToHex(maxValue, Type.GetByteLength().Value);
                }

                return string.Format("{0} - {1}", minValue, maxValue);
            }
        }
        /// <summary>
        /// Changing Format does not validate here; the constructor's PropertyChanged handler reacts
        /// to the Format notification and refreshes SdoValue.
        /// </summary>
        public SdoDataFormat Format
        {
            get
            {
                return _format;
            }

            set
            {
                if (_format == value)
                {
                    return;
                }

                _format = value;
                // DataRange is raised because its bounds switch to hexadecimal text when Format is
                // Hexadecimal.
                this.RaisePropertyChanged(nameof(this.DataRange));
                this.RaisePropertyChanged(nameof(this.FormatBindingItem));
                this.RaisePropertyChanged(nameof(this.Format));
            }
        }

        public BindingItem FormatBindingItem
        {
            get
            {
                return this.Format.ToBindingItem();
            }

            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(this.FormatBindingItem, value))
                {
                    return;
                }

                this.Format = (SdoDataFormat)value.Value;
                this.RaisePropertyChanged(nameof(this.FormatBindingItem));
            }
        }

        /// <summary>
        /// 支持的数据来源格式
        /// </summary>
        public IEnumerable<BindingItem> SdoDataFormatValues
        {
            get
            {
                var values = Enum.GetValues(typeof(SdoDataFormat)).Cast<SdoDataFormat>();
                // Numeric types get every format except Text. String gets only Text.
                if (this.Type != SdoDataType.String)
                {
                    return values.Where(a => a != SdoDataFormat.Text).Select(a => a.ToBindingItem());
                }

                return values.Where(a => a == SdoDataFormat.Text).Select(a => a.ToBindingItem());
            }
        }

        public ushort SdoObjectIndex
        {
            get
            {
                return _index;
            }

            set
            {
                if (_index == value)
                {
                    return;
                }

                _index = value;
                this.RaisePropertyChanged(nameof(this.SdoObjectIndex));
            }
        }

        public byte SdoSubIndex
        {
            get
            {
                return _subindex;
            }

            set
            {
                if (_subindex == value)
                {
                    return;
                }

                _subindex = value;
                this.RaisePropertyChanged(nameof(this.SdoSubIndex));
            }
        }

        public string SdoValue
        {
            get
            {
                return _value;
            }

            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                {
                    return;
                }

                _value = value;
                this.RaisePropertyChanged(nameof(this.SdoValue));
            }
        }

        public string SdoValueTextInput
        {
            get
            {
                return _sdoValueTextInput;
            }

            set
            {
                // The string == operator compares ordinally, like the check in SdoValue.
                if (_sdoValueTextInput == value)
                {
                    return;
                }

                _sdoValueTextInput = value;
                this.RaisePropertyChanged(nameof(this.SdoValueTextInput));
                // Invalid text is still stored and announced so the validator can show its error,
                // but SdoValue keeps its last valid content.
                if (this.Validator.ValidateCaller(nameof(SdoValueTextInput)).IsValid)
                {
                    this.SdoValue = _sdoValueTextInput;
                }
            }
        }

        /// <summary>
        /// 写入
        /// </summary>
        public RelayCommand WriteSdoCommand
        {
            get
            {
                // The command is created on first read and cached. Its lambda reads SdoValue,
                // index, subindex, Type and Format when it executes, and always writes strings as
                // ASCII.
                return _writeSdoCommand ?? (_writeSdoCommand = new RelayCommand(async () =>
                await SdoHelper.Write(SdoValue, this.SdoObjectIndex, this.SdoSubIndex, this.Type, this.Format, SdoStringEncoding.ASCII, _module, true, _messageBoxService)));
            }
        }
    }
}
