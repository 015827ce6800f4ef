using RennoLix.KINGSTAR.ProjectLoader;
using SdoDataType = ESIBase.SdoDataType;
using SdoArrayElementType = ESIBase.SdoArrayElementType;
using System;
using System.Collections.Generic;
using System.Text;

using System.Linq;
using System.Threading.Tasks;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;
using log4net;
using System.Reflection;
using KsLanguage;
using MvvmValidation;
using GalaSoft.MvvmLight.Messaging;
using System.Globalization;
using System.Windows.Markup;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The model of SDO write setting used for
    /// configuring SDO's to write on INIT.
    /// </summary>
    public class SdoInitCommand : ValidatableViewModel, ISdoInitCommand, ISdoUpdatable, IEditableObject,
        IMovableItems
    {
        #region ctor
        /// <summary>
        /// Initializes a new instance of <see cref="SdoInitCommand"/> with the default value for <see cref="InitialValueText"/>
        /// being <see cref="DEFAULT_SDO_INITIAL_VALUE"/> for the purpose of configuring INIT commands
        /// to be written to the slave during startup.
        /// </summary>
        /// <param name="module">The slave module the SDO, as identified by <paramref name="moduleConfig"/>, is associated with</param>
        /// <param name="moduleConfig">The config of the <paramref name="module"/> that holds SDO INIT commands and uses this model</param>
        /// <param name="messageBoxService"></param>
        /// <param name="sdoObjectInfos">Info on all SDO's that have been identified on the slave. Passing this parameter
        /// enables validating this model based on SDO info. If not specified validation will be skipped.</param>
        public SdoInitCommand(IModuleModel module, IModuleConfig moduleConfig,
            IKMessageBoxService messageBoxService,
            List<List<SdoObjectInfo>> sdoObjectInfos = null)
        {
            OwnerModule = module;
            _moduleConfig = moduleConfig;
            _messageBoxService = messageBoxService;
            _sdoObjectInfos = sdoObjectInfos;
            // The address and value inputs are set to match the stored defaults before any rules
            // are added.
            ObjectIndexInput = this.ObjectIndex.ToString("X");
            SubIndexInput = this.SubIndex.ToString("X");
            this.InitialValueText = DEFAULT_SDO_INITIAL_VALUE;
            this.InitialValueTextInput = this.InitialValueText;

            // The address rules fail whenever the input cannot be parsed. This is because
            // ObjectIndexInputVal and SubIndexInputVal are null for empty, non-hex or out-of-range
            // text.
            this.Validator.AddRule(nameof(this.ObjectIndexInput),
                 () => ((double?)this.ObjectIndexInputVal).AssertBetween_andNotNull(0, 0xFFFF));
            this.Validator.AddRule(nameof(this.SubIndexInput),
                () => ((double?)this.SubIndexInputVal).AssertBetween_andNotNull(0, 0xFF));
            // Both value rules read Type and Format when they run. The Type and Format setters
            // therefore run them again after every change.
            this.Validator.AddRule(nameof(InitialValueTextInput),
                () => ValidateValueInput(InitialValueTextInput, Type, Format, false));
            this.Validator.AddRule(nameof(this.WriteValueTextInput),
                () => ValidateValueInput(WriteValueTextInput, Type, Format, true));
            // This rule makes a failed read into a validation error, which is what disables the
            // write in the UI.
            this.Validator.AddRule(nameof(CurrentValue),
                () =>
                {
                    RuleResult ruleResult = new RuleResult();
                    if (this.IsCurrentValueReadFailed)
                    {
                        ruleResult.AddError(LAN.READ_FAILED);
                    }
                    return ruleResult;
                });
            // This mirrors the module's state when the object is built. From then on it follows
            // the module's PropertyChanged events, which assumes OwnerModule implements
            // INotifyPropertyChanged.
            IsPreOpSafeOpOp = OwnerModule.IsPreOpSafeOpOp;
            (OwnerModule as INotifyPropertyChanged).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IModuleModel.IsPreOpSafeOpOp))
                {
                    IsPreOpSafeOpOp = OwnerModule.IsPreOpSafeOpOp;
                }
            };
            // Only these properties count as a change to the saved configuration. CurrentValue,
            // WriteValue, BitSize and ArrayElementType do not send the message.
            this.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(ObjectIndex):
                    case nameof(SubIndex):
                    case nameof(Title):
                    case nameof(Type):
                    case nameof(InitialValueText):
                    case nameof(Encoding):
                    case nameof(Format):
                    case nameof(Transition):
                        // A new message is sent for every qualifying change, so one Type change
                        // that also changes Format sends two.
                        Messenger.Default.Send<ModuleNonSettingConfigChanged>(new ModuleNonSettingConfigChanged());
                        break;
                }
            };
        }

        /// <summary>
        /// Logic to validate <paramref name="valueInput"/>
        /// </summary>
        /// <param name="valueInput"></param>
        /// <param name="type"></param>
        /// <param name="format"></param>
        /// <param name="allowNullOrEmpty"></param>
        /// <returns></returns>
        static public RuleResult ValidateValueInput(string valueInput, SdoDataType type,
            SdoDataFormat format, bool allowNullOrEmpty)
        {
            // Empty input passes only when allowNullOrEmpty is set. The write value may be left
            // blank, but the initial value must always hold something.
            if (string.IsNullOrEmpty(valueInput) & allowNullOrEmpty)
            {
                return new RuleResult();
            }
            switch (type)
            {
                case SdoDataType.String:
                    return valueInput.AssertNotNullOrEmpty();
                case SdoDataType.ByteArray:
                    if (string.IsNullOrEmpty(valueInput))
                    {
                        return RuleResultHelper.CreateResult(LAN.VALUE_EMPTY_OR_UNACCEPTABLE);
                    }
                    else
                    {
                        try
                        {
                            // The bytes are not used here. The conversion only runs to find out
                            // whether it throws.
                            var result = InputValueToByteArray(valueInput, format);
                            return new RuleResult();
                        }
                        catch (Exception ex)
                        {
                            return RuleResultHelper.CreateResult(ex.Message);
                        }
                    }
                default:
                    // All numeric types are checked by SdoHelper using the given type and format,
                    // with the same two extra arguments every time.
                    return RuleResultHelper.CreateResult(SdoHelper.CheckNumericValueForWriting(valueInput, type, format,
                        false, null));
            }
        }
        #endregion
        #region Properties & Fields
        /// <summary>
        /// The module that owns this command
        /// </summary>
        public IModuleModel OwnerModule { get; }
        #region IsPreOpSafeOpOp
        bool _isPreOpSafeOpOp;

        /// <summary>
        /// A notifier that signals the UI on whether <see cref="Write"/> command can be executed. This property
        /// must NOT be used for enabling execution of write command on <see cref="ISdoUpdatable.CurrentValue"/>
        /// since <see cref="ISdoUpdatable.CurrentValue"/> can also be read using <see cref="UpdateCurrentValue(IModule)"/>
        /// method even if this property returns false. 
        /// </summary>
        public bool IsPreOpSafeOpOp
        {
            get { return _isPreOpSafeOpOp; }
            private set
            {
                if (_isPreOpSafeOpOp == value)
                {
                    return;
                }
                _isPreOpSafeOpOp = value;
                RaisePropertyChanged(nameof(IsPreOpSafeOpOp));
            }
        }

        #endregion
        #region Type
        SdoDataType _type = SdoDataType.Int16;

        /// <summary>
        /// See interface documentation
        /// </summary>
        public SdoDataType Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                {
                    return;
                }
                _type = value;
                // These notifications go out before Format is adjusted, so listeners may briefly
                // see the new Type with the old Format.
                RaisePropertyChanged(nameof(TypeBindingItem));
                RaisePropertyChanged(nameof(TypeDisplayText));
                RaisePropertyChanged(nameof(TypeDisplayToolTip));
                RaisePropertyChanged(nameof(IsStringTypeSelected));
                RaisePropertyChanged(nameof(IsByteArrayTypeSelected));
                RaisePropertyChanged(nameof(SdoDataFormatValues));
                RaisePropertyChanged(nameof(Type));
                // The format follows the type. SingleFloat is forced to Decimal and String is
                // forced to Text. Other types keep Decimal or Hexadecimal, and anything else is
                // reset to Decimal. For example, changing from String to UInteger8 turns Text into
                // Decimal.
                if (_type == SdoDataType.Single)
                {
                    Format = SdoDataFormat.Decimal;
                }
                else if (_type == SdoDataType.String)
                {
                    Format = SdoDataFormat.Text;
                }
                else if (this.Format == SdoDataFormat.Decimal || this.Format == SdoDataFormat.Hexadecimal)
                {
                    //do nothing
                }
                else
                {
                    Format = SdoDataFormat.Decimal;
                }
                RaisePropertyChanged(nameof(IsUserAllowedToChangeDataFormat));
                // Run the value rules again, because a value that was valid for the old type or
                // format may now be invalid.
                Validator.Validate(nameof(InitialValueTextInput));
                Validator.Validate(nameof(WriteValueTextInput));
             }
        }

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public BindingItem TypeBindingItem
        {
            get { return EnumBindingHelper.ToBindingItem(this.Type); }
            set
            {
                // If nothing changed, return early so that a repeated selection from the UI causes
                // no work or notifications.
                if (EqualityComparer<BindingItem>.Default.Equals(TypeBindingItem, value))
                {
                    return;
                }
                // This relies on value.Value holding an SdoDataType, as the binding items from
                // SdoDataTypeValues do.
                Type = (SdoDataType)(value.Value);

                RaisePropertyChanged(nameof(TypeDisplayText));
                RaisePropertyChanged(nameof(TypeDisplayToolTip));
                RaisePropertyChanged(nameof(TypeBindingItem));
            }
        }
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public bool IsStringTypeSelected { get { return Type == SdoDataType.String; } }
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public bool IsByteArrayTypeSelected { get { return Type == SdoDataType.ByteArray; } }

        /// <summary>
        /// User friendly display of <see cref="Type"/> that is ready to be binded for 
        /// general edit box on UI
        /// </summary>
        public string TypeDisplayText
        {
            get
            {
                // For strings, the encoding is added to the type name, for example "String
                // (UTF8)".
                return Type == SdoDataType.String ?
                    $"{this.TypeBindingItem.Text} ({Encoding})" : TypeBindingItem.Text;
            }
        }

        /// <summary>
        /// Tool tip to be shown when user hovers on <see cref="TypeDisplayText"/>
        /// </summary>
        public string TypeDisplayToolTip
        {
            get
            {
                return Type == SdoDataType.String ?
                    $"{this.TypeBindingItem.ToolTip} ({EncodingBindingItem.Text})" : TypeBindingItem.Text;
            }
        }
        SdoArrayElementType? _arrayElementType;
        /// <summary>
        /// If the SDO being written is Array, this property specifies the type of the elements stored
        /// in the Array.
        /// </summary>
        public SdoArrayElementType? ArrayElementType
        {
            get { return _arrayElementType; }
            set
            {
                if (_arrayElementType == value)
                    return;
                _arrayElementType = value;
                RaisePropertyChanged(nameof(this.ArrayElementType));
            }
        }
        int _bitSize;
        /// <summary>
        /// Specifies the bit size of the SDO. It only applies to Arrays and Strings.
        /// This property can be set to 0 meaning using dynamically determined size 
        /// instead of this value stored.
        /// </summary>
        public int BitSize
        {
            get { return _bitSize; }
            set
            {
                if (_bitSize == value)
                {
                    return;
                }
                _bitSize = value;
                RaisePropertyChanged(nameof(this.BitSize));
            }
        }

        private SdoStringEncoding _encoding = DEFAULT_STRING_SDO_ENCODING;
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public SdoStringEncoding Encoding
        {
            get { return _encoding; }
            set
            {
                if (_encoding == value)
                {
                    return;
                }
                _encoding = value;
                RaisePropertyChanged(nameof(TypeDisplayText));
                RaisePropertyChanged(nameof(EncodingBindingItem));
                RaisePropertyChanged(nameof(this.TypeDisplayToolTip));
                RaisePropertyChanged(nameof(this.Encoding));
            }
        }

        /// <summary>
        /// Default encoding for strings used by SDO's
        /// </summary>
        public static readonly SdoStringEncoding DEFAULT_STRING_SDO_ENCODING = SdoStringEncoding.UTF8;
        /// <summary>
        /// Default encoding, as a translation to <see cref="DEFAULT_STRING_SDO_ENCODING"/>, for strings used by SDO's
        /// </summary>
        public static readonly System.Text.Encoding DEFAULT_STRING_SDO_ENCODING_2 = System.Text.Encoding.UTF8;

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public BindingItem EncodingBindingItem
        {
            get { return EnumBindingHelper.ToBindingItem(this.Encoding); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(EncodingBindingItem, value))
                {
                    return;
                }
                Encoding = (SdoStringEncoding)(value.Value);
                RaisePropertyChanged(nameof(TypeDisplayToolTip));
                RaisePropertyChanged(nameof(EncodingBindingItem));
            }
        }
        /// <summary>
        /// The collection of values to be provided to UI as the choices for user to select
        /// for SDO Data Type
        /// </summary>
        public static IEnumerable<BindingItem> SdoDataTypeValues
        {
            get
            {
                return from a in Enum.GetValues(typeof(SdoDataType)).Cast<SdoDataType>() select EnumBindingHelper.ToBindingItem(a);
            }
        }
        /// <summary>
        /// The collection of values to be provided to UI as the choices for user to select
        /// for String encoding selection
        /// </summary>
        public static IEnumerable<BindingItem> SdoStringEncodingValues
        {
            get
            {
                return from a in Enum.GetValues(typeof(SdoStringEncoding)).Cast<SdoStringEncoding>() select EnumBindingHelper.ToBindingItem(a);
            }
        }
        /// <summary>
        /// The collection of values to be provided to UI as the choices for user to select
        /// for SDO data format selection
        /// </summary>
        public IEnumerable<BindingItem> SdoDataFormatValues
        {
            get
            {
                if (Type == SdoDataType.String)
                {
                    // Strings can only use Text. All other types can choose any format except
                    // Text.
                    return from a in Enum.GetValues(typeof(SdoDataFormat)).Cast<SdoDataFormat>() where a == SdoDataFormat.Text select EnumBindingHelper.ToBindingItem(a);
                }
                else
                {
                    return from a in Enum.GetValues(typeof(SdoDataFormat)).Cast<SdoDataFormat>() where a != SdoDataFormat.Text select EnumBindingHelper.ToBindingItem(a);
                }
            }
        }

        /// <summary>
        /// The collection of values to be provided to UI as the choices for user to select
        /// for SDO write transitions
        /// </summary>
        public IEnumerable<BindingItem> TransitionValues
        {
            get
            {
                // The choices are always these three codes, in this order.
                yield return ToTransitionBindingItem("IP");
                yield return ToTransitionBindingItem("PS");
                yield return ToTransitionBindingItem("SO");
            }
        }

        /// <summary>
        /// Converts a transition code to its binding item for the UI.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private BindingItem ToTransitionBindingItem(string value)
        {
            switch (value)
            {
                case "IP":
                    return new BindingItem() { Text = LAN.TRANS_IP, Value = value, ToolTip = LAN.TRANS_IP_TOOLTIP };
                case "PS":
                    return new BindingItem() { Text = LAN.TRANS_PS, Value = value, ToolTip = LAN.TRANS_PS_TOOLTIP };
                case "SO":
                    return new BindingItem() { Text = LAN.TRANS_SO, Value = value, ToolTip = LAN.TRANS_SO_TOOLTIP };
                default:
                    // An unknown code is shown as it is, so a stored value outside the three codes
                    // still shows up in the UI.
                    return new BindingItem() { Text = value, Value = value, ToolTip = value };
            }
        }
        string _transition = "IP";
        /// <summary>
        /// This property only applies to SDO's configured to be written during transitions
        /// such as "PreOp->SafeOp" and is not used for INIT features. It specifies 
        /// during which state change the SDO setting should be written. 
        /// Its value can be "IP", "PS" or "SO".
        /// </summary>
        public string Transition
        {
            get { return this._transition; }
            set
            {
                // An ordinal comparison means codes that differ only in case count as different
                // transitions.
                if (string.Equals(_transition, value, StringComparison.Ordinal))
                {
                    return;
                }
                _transition = value;
                RaisePropertyChanged(nameof(TransitionBindingItem));
                RaisePropertyChanged(nameof(this.Transition));
            }
        }

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public BindingItem TransitionBindingItem
        {
            get { return ToTransitionBindingItem(this.Transition); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(TransitionBindingItem, value))
                {
                    return;
                }
                Transition = (string)(value.Value);
                RaisePropertyChanged(nameof(TransitionBindingItem));
            }
        }
        #endregion
        #region Title

        string title;
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
        #endregion
        #region ObjectIndex & SubIndex

        ushort _objectIndex;

        /// <summary>
        /// See interface documentation
        /// </summary>
        public ushort ObjectIndex
        {
            get { return _objectIndex; }
            set
            {
                if (_objectIndex == value)
                {
                    return;
                }
                _objectIndex = value;
                RaisePropertyChanged(nameof(ObjectIndex));
                // Setting the input back in canonical hex runs the input setter again. It stops
                // there because the equality check sees ObjectIndex is unchanged. For example
                // "0x1a00" becomes "1A00".
                ObjectIndexInput = _objectIndex.ToString("X");
            }
        }

        byte _subIndex;
        /// <summary>
        /// See interface documentation
        /// </summary>
        public byte SubIndex
        {
            get { return _subIndex; }
            set
            {
                if (_subIndex == value)
                {
                    return;
                }
                _subIndex = value;
                RaisePropertyChanged(nameof(SubIndex));
                // This works the same way as ObjectIndex. The stored byte is written back to the
                // input as uppercase hex.
                SubIndexInput = _subIndex.ToString("X");
            }
        }
        #endregion
        #region Format

        SdoDataFormat _format = SdoDataFormat.Decimal;

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public SdoDataFormat Format
        {
            get { return _format; }
            set
            {
                if (_format == value)
                {
                    return;
                }
                _format = value;

                RaisePropertyChanged(nameof(FormatBindingItem));
                RaisePropertyChanged(nameof(Format));
                // The format decides how the value text is parsed, so both value inputs are
                // checked again.
                Validator.Validate(nameof(InitialValueTextInput));
                Validator.Validate(nameof(WriteValueTextInput));
            }
        }
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public BindingItem FormatBindingItem
        {
            get { return EnumBindingHelper.ToBindingItem(this.Format); }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(FormatBindingItem, value))
                {
                    return;
                }
                Format = (SdoDataFormat)(value.Value);
                RaisePropertyChanged(nameof(FormatBindingItem));
            }
        }
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public bool IsUserAllowedToChangeDataFormat { get { return Type != SdoDataType.Single && Type != SdoDataType.String; } }
        #endregion
        #region CurrentValue

        string _currentValueText;

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public string CurrentValue
        {
            get { return _currentValueText; }
            private set
            {
                if (string.Equals(_currentValueText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _currentValueText = value;
                RaisePropertyChanged(nameof(this.CurrentValueDisplayText));
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }
        /// <summary>
        /// Same as <see cref="CurrentValue"/>.
        /// </summary>
        public string CurrentValueDisplayText { get { return CurrentValue; } }

        bool _isFailedToReadCurrentValue;

        /// <summary>
        /// See the interface documentation
        /// </summary>
        public bool IsCurrentValueReadFailed
        {
            get
            {
                return _isFailedToReadCurrentValue;
            }
            set
            {
                if(_isFailedToReadCurrentValue == value)
                {
                    return;
                }
                _isFailedToReadCurrentValue = value;
                RaisePropertyChanged(nameof(IsCurrentValueReadFailed));
                // the following validation is just for UI to respond to read result so that 
                // the write button will be disabled in case of read failue.
                Validator.Validate(nameof(CurrentValue));
            }
        }

        /// <summary>
        /// Fills in <see cref="ISdoUpdatable.CurrentValue"/> property with the current value of the slave
        /// by reading the SDO value using <paramref name="module"/> based on <see cref="ObjectIndex"/>,
        /// <see cref="SubIndex"/>, <see cref="Format"/> and <see cref="Type"/>.
        /// <para>In case of error it returns the error list inside <see cref="SdoReadResult.ErrorList"/></para>
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public async Task<SdoReadResult> UpdateCurrentValue(IModule module)
        {
            // An address of 0:0 counts as not set. No read is attempted, and the result still
            // reports success. The read-failed flag is set anyway, so the CurrentValue rule fails
            // and the write stays disabled until a real address is entered.
            if (this.ObjectIndex == 0 && this.SubIndex == 0)
            {
                // it happens when user selected Object Address from dialog box but saved it in this way.
                this.CurrentValue = "";
                this.IsCurrentValueReadFailed = true;
                return new SdoReadResult(KsError.errNoError);
            }
            try
            {
                switch (Type)
                {
                    case SdoDataType.Byte:
                        {
                            var v = await module.ReadSdoByte(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.SByte:
                        {
                            // Each branch formats the value in the chosen Format. Decimal gives
                            // the plain number, and any other format gives uppercase hex without a
                            // prefix.
                            var v = Convert.ToSByte(await module.ReadSdoSByte(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true));
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.Int16:
                        {
                            var v = await module.ReadSdoInt16(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.Int32:
                        {
                            var v = await module.ReadSdoInt32(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.UInt16:
                        {
                            var v = await module.ReadSdoUInt16(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.UInt32:
                        {
                            var v = await module.ReadSdoUInt32(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = Format == SdoDataFormat.Decimal ? v.ToString() : v.ToString("X");
                        }
                        break;
                    case SdoDataType.Single:
                        {
                            var v = await module.ReadSdoSingle(ObjectIndex, SubIndex, false).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            // Floats always use the default number format, which is why the Type
                            // setter locks SingleFloat to Decimal.
                            this.CurrentValue = v.ToString();
                        }
                        break;
                    case SdoDataType.String:
                        {
                            // Strings are read with the encoding chosen in Encoding and a fixed
                            // length argument of 64.
                            var v = await module.ReadSdoString(ObjectIndex, SubIndex, false, SdoHelper.GetEncoding(Encoding), 64).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            this.CurrentValue = v;
                        }
                        break;
                    case SdoDataType.ByteArray:
                        {
                            // A BitSize of 0 means the size is not stored, and 64 bytes are read
                            // instead. Otherwise bits are converted to bytes, so 128 gives 16.
                            // BitSize is assumed to be a multiple of 8, since any remainder is
                            // dropped.
                            int byteSize = this.BitSize == 0 ? 64 : this.BitSize / 8;
                            var v = await module.ReadSdoBuffer(ObjectIndex, SubIndex, false, byteSize).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                            // The same byteSize is passed so that the display is cut to the
                            // expected length even if the device returns more bytes.
                            this.CurrentValue = ByteArrayToValueText(v, Format, byteSize, false);
                        }
                        break;
                    default:
                        break;
                }
                // This line is also reached when Type matched no case. CurrentValue is then left
                // unchanged and the read counts as successful.
                this.IsCurrentValueReadFailed = false;
            }
            catch (KsException ex)
            {
                // A KsException keeps its error code in the result. Any other exception is
                // returned as text. In both cases CurrentValue shows the read-failed text and
                // writing is disabled.
                _logger.Error($"Read SDO object {ObjectIndex:X}:{SubIndex:X} of type {Type} failed");
                _logger.Error(ex.Error.ToTranslationWithOriginalValue() + "::" + ex.ToString());
                SetCurrentValueToReadFailed();
                return new SdoReadResult(ex.Error);
            }
            catch (Exception ex)
            {
                _logger.Error($"Read SDO object {ObjectIndex:X}:{SubIndex:X} of type {Type} failed");
                _logger.Error(ex.ToString());
                SetCurrentValueToReadFailed();
                return new SdoReadResult(ex.ToString());
            }
            return new SdoReadResult(KsError.errNoError);
        }

        /// <summary>
        /// This method sets the current value of a SDO instance to "Read Failed" and sets
        /// failed flag to true so that <see cref="Write"/> is disabled.
        /// </summary>
        public void SetCurrentValueToReadFailed()
        {
            // The read-failed text is also the error message of the CurrentValue rule.
            CurrentValue = LAN.READ_FAILED;
            IsCurrentValueReadFailed = true;
        }
        #endregion
        #region WriteValue

        string _writeValueText;
        /// <summary>
        /// See interface <see cref="ISdoUpdatable.WriteValue"/> documentation
        /// </summary>
        public string WriteValue
        {
            get { return _writeValueText; }
            set
            {
                if (string.Equals(_writeValueText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _writeValueText = value;
                RaisePropertyChanged(nameof(WriteValue));
            }
        }

        /// <summary>
        /// The user input version of <see cref="WriteValue"/>.
        /// The difference is that this property holds the value of user input, which may be invalid.
        /// </summary>
        public string WriteValueTextInput
        {
            get { return _writeValueTextInput; }
            set
            {
                if (_writeValueTextInput == value)
                {
                    return;
                }
                _writeValueTextInput = value;
                RaisePropertyChanged(nameof(this.WriteValueTextInput));
                // WriteValue changes only when the input passes its rule. Invalid text stays in
                // the input and WriteValue keeps the last valid value.
                if (Validator.ValidateCaller(nameof(this.WriteValueTextInput)).IsValid)
                {
                    WriteValue = _writeValueTextInput;
                }
            }
        }
        #region Write
        /// <summary>
        /// See the interface documentation
        /// </summary>
        public async Task Write()
        {
            // Write passes true and a bit size taken from the object info for strings. Execute
            // passes false and no bit size.
            await SdoHelper.Write(this.WriteValue, ObjectIndex, SubIndex, Type, Format, Encoding, OwnerModule, true, _messageBoxService, GetBitSizeForStringSdo());
        }
        #endregion
        #endregion
        #region InitialValueText

        string _initialValueText;
        /// <summary>
        /// It specifies the value to be written to the SDO.
        /// The difference is that this property holds the value after validation. This property shall be used
        /// whenever we need the VALID initial value.
        /// </summary>
        public string InitialValueText
        {
            get { return _initialValueText; }
            set
            {
                if (_initialValueText == value)
                {
                    return;
                }
                _initialValueText = value;
                RaisePropertyChanged(nameof(this.InitialValueText));

                // InitialValueText and InitialValueTextInput set each other. The equality checks
                // in both setters end the loop after one round trip.
                InitialValueTextInput = _initialValueText;
            }
        }

        /// <summary>
        /// The user input version of <see cref="InitialValueText"/>.
        /// The difference is that this property holds the value of user input, which may be invalid.
        /// </summary>
        public string InitialValueTextInput
        {
            get { return _initialValueTextInput; }
            set
            {
                if (_initialValueTextInput == value)
                {
                    return;
                }
                _initialValueTextInput = value;
                RaisePropertyChanged(nameof(this.InitialValueTextInput));
                // The stored initial value only changes when the input is valid. Invalid input
                // stays visible and Execute keeps using the last valid value.
                if (Validator.ValidateCaller(nameof(this.InitialValueTextInput)).IsValid)
                {
                    InitialValueText = _initialValueTextInput;
                }
            }
        }
        /// <summary>
        /// Execute the "writing during initialization" action. It writes the SDO specified by <see cref="ObjectIndex"/> and <see cref="SubIndex"/>
        /// to the slave using SdoHelper.Write with data <see cref="InitialValueText"/>.
        /// </summary>
        /// <returns></returns>
        public async Task<string> Execute()
        {
            return await SdoHelper.Write(this.InitialValueText, ObjectIndex, SubIndex, Type, Format, Encoding, OwnerModule, false, _messageBoxService);
        }

        int? GetBitSizeForStringSdo()
        {
            // A bit size is only looked up for strings, and only when object infos were given.
            // Otherwise, or when no info matches the index and subindex, the result is null.
            if (Type != SdoDataType.String || this._sdoObjectInfos == null)
                return null;
            // The first matching entry across all the inner lists is used.
            var sdoObjectInfo = this._sdoObjectInfos.SelectMany(a => a).FirstOrDefault(a => a.Index == this.ObjectIndex && a.SubIndex == this.SubIndex);
            return sdoObjectInfo?.BitSize;
        }

        #endregion
        #endregion
        #region Utility
        /// <summary>
        /// Gets the initial value of this SDO command
        /// </summary>
        /// <returns></returns>
        public string GetInitialValueForData()
        {
            if (Type == SdoDataType.ByteArray)
            {
                try
                {
                    // A buffer is stored as continuous uppercase hex whatever the input format.
                    // For example, decimal "1 2" gives "0102". Conversion errors are logged and
                    // then thrown again to the caller.
                    return string.Join("", InputValueToByteArray(this.InitialValueText, this.Format).Select(b => b.ToString("X2")).ToArray());
                }

                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    throw;
                }
            }
            else
            {
                return InitialValueText;
            }
        }

        /// <summary>
        /// It converts initial value text to bytes array ready for writing to the target SDO
        /// </summary>
        /// <param name="InitialValue"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
        public static byte[] InputValueToByteArray(string InitialValue, SdoDataFormat Format)
        {
            // Empty or null input gives an empty array. ValidateValueInput rejects empty buffer
            // input before it gets here.
            if (string.IsNullOrEmpty(InitialValue))
                return new byte[0];
            if (Format == SdoDataFormat.Decimal)
            {
                // Decimal input is a list of bytes separated by spaces, so "1 255" gives {1, 255}.
                // A value above 255 or a non-number throws from Convert.ToByte. ValidateValueInput
                // turns that exception's message into the rule error.
                return (from decValue in InitialValue.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        select Convert.ToByte(decValue)).ToArray();
            }
            else
            {
                // All spaces are removed first, so "01 02" and "0102" give the same two bytes.
                string hexValue = InitialValue.Replace(" ", "");
                if (hexValue.Length % 2 != 0)
                {
                    // Odd-length hex gets a leading zero so that it splits into whole bytes. For
                    // example "ABC" becomes "0ABC", which gives the bytes 0x0A and 0xBC.
                    hexValue = '0' + hexValue;
                }
                // This check runs after the padding, so the padding zero never decides whether the
                // input is valid hex.
                if (!RuleResultHelper.IsHex(hexValue))
                {
                    throw new Exception(LAN.CONTAINS_INVALID_CHAR_FOR_HEX);
                }
                return (from i in Enumerable.Range(0, hexValue.Length / 2) 
                        select Convert.ToByte(hexValue.Substring(i * 2, 2), 16)).ToArray();
            }
        }

        /// <summary>
        /// Converts bytes to text for display in the given format
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="format"></param>
        /// <param name="arrayLength"></param>
        /// <param name="add0xForHex"></param>
        /// <returns></returns>
        public static string ByteArrayToValueText(byte[] bytes, SdoDataFormat format, int arrayLength, bool add0xForHex)
        {
            // Only the first arrayLength bytes are shown. A shorter array is shown whole, without
            // padding.
            var bytesForDisplay = arrayLength < bytes.Length ? bytes.Take(arrayLength).ToArray() : bytes;
            if (format == SdoDataFormat.Decimal)
            {
                return String.Join(" ", bytesForDisplay.Select(byteVal => byteVal.ToString()).ToArray());
            }
            else
            {
                var str = string.Join("", bytesForDisplay.Select(byteVal => byteVal.ToString("X2")).ToArray());
                // Hex is grouped four characters (two bytes) at a time. For example {0x01, 0x02,
                // 0x03} is shown as "0102 03", or as "0x0102 03" when add0xForHex is set.
                var r = String.Join(" ", SplitIntoChunks(str, 4));
                if (!add0xForHex)
                {
                    return r;
                }
                else
                {
                    return "0x" + r;
                }
            }
        }
        private static IEnumerable<string> SplitIntoChunks(string str, int chunkSize)
        {
            // The last chunk can be shorter than chunkSize. Math.Min keeps Substring within the
            // string.
            for (int i = 0; i < str.Length; i += chunkSize)
                yield return str.Substring(i, Math.Min(chunkSize, str.Length - i));
        }
        #endregion
        #region IModuleConfigItem
        private readonly IModuleConfig _moduleConfig;
        /// <summary>
        /// Gets the zero based index of the SDO setting in the collection <see cref="IModuleConfig.SdoInitCommands"/>.
        /// <para>It returns -1 if an error occurs.</para>
        /// </summary> 
        /// <returns></returns>
        public int GetCommandIndex()
        {
            // IndexOf returns -1 when this command is not in the collection.
            return _moduleConfig.SdoInitCommands.IndexOf(this);
        }
        /// <summary>
        /// Tells whether the index of this SDO setting in the collection <see cref="IModuleConfig.SdoInitCommands"/>
        /// is the last one.
        /// </summary>
        public bool IsLastCommand { get { return (this.GetCommandIndex() + 1) == _moduleConfig.SdoInitCommands.Count; } }

        public int GetIndex()
        {
            return GetCommandIndex();
        }

        public bool IsLastItem
        {
            get => IsLastCommand;
        }

        #endregion
        /// <summary>
        /// Returns a copy of the current <see cref="ISdoInitCommand"/> object with the same values
        /// for all fields except the data.
        /// </summary>
        public ISdoInitCommand MakeCopy()
        {
            // The copy takes its address and type settings from this object, but not Title,
            // InitialValueText or WriteValue. Its initial value is DEFAULT_SDO_INITIAL_VALUE.
            return new SdoInitCommand(this.OwnerModule, this._moduleConfig, _messageBoxService, _sdoObjectInfos)
            {
                ObjectIndex = this.ObjectIndex,
                SubIndex = this.SubIndex,
                Type = this.Type,
                ArrayElementType = this.ArrayElementType,
                BitSize = this.BitSize,
                Encoding = this.Encoding,
                Format = this.Format,
                Transition = this.Transition
            };
        }
        #region Address
        /// <summary>
        /// Gets or sets the user input of <see cref="ObjectIndex"/> in hex.
        /// </summary>
        public string ObjectIndexInput
        {
            get { return _objectIndexInput; }
            set
            {
                if (string.Equals(_objectIndexInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _objectIndexInput = value;
                // ObjectIndexInputVal is computed from the input text, so listeners are told about
                // it before the input itself.
                RaisePropertyChanged(nameof(ObjectIndexInputVal));
                RaisePropertyChanged(nameof(this.ObjectIndexInput));
                // ObjectIndex changes only when the text passes validation, so .Value is never
                // read when it is null.
                if (Validator.ValidateCaller(nameof(this.ObjectIndexInput)).IsValid)
                {
                    ObjectIndex = ObjectIndexInputVal.Value;
                }
            }
        }
        ushort? ObjectIndexInputVal
        {
            get
            {
                if (string.IsNullOrEmpty(ObjectIndexInput))
                {
                    return null;
                }
                // Only a lowercase "0x" is removed before parsing hex with the invariant culture.
                // Text too large for a ushort fails to parse and gives null.
                if (ushort.TryParse(ObjectIndexInput.Replace("0x", ""),
                                       NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ushort valueToSave))
                {
                    return valueToSave;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the user input of <see cref="SubIndex"/> in hex.
        /// </summary>
        public string SubIndexInput
        {
            get { return _subIndexInput; }
            set
            {
                if (string.Equals(_subIndexInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _subIndexInput = value;
                RaisePropertyChanged(nameof(SubIndexInputVal));
                RaisePropertyChanged(nameof(this.SubIndexInput));
                if (Validator.ValidateCaller(nameof(this.SubIndexInput)).IsValid)
                {
                    SubIndex = SubIndexInputVal.Value;
                }
            }
        }
        byte? SubIndexInputVal
        {
            get
            {
                if (string.IsNullOrEmpty(SubIndexInput))
                {
                    return null;
                }
                // This works the same way as the object index, but for a byte. For example "100"
                // is 0x100, which does not fit, so the result is null.
                if (byte.TryParse(SubIndexInput.Replace("0x", ""),
                                       NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte valueToSave))
                {
                    return valueToSave;
                }
                return null;
            }
        }
        private readonly IKMessageBoxService _messageBoxService;
        private readonly List<List<SdoObjectInfo>> _sdoObjectInfos;

        #endregion

        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
        }
        /// <summary>
        /// Applies valid address inputs, or resets invalid address inputs to the stored address.
        /// </summary>
        public void CancelEdit()
        {
            // This uses stored validation results instead of running the rules again. A valid
            // input is applied, and an invalid one is reset to the stored address after a message
            // to the user.
            objectIndex_doneEditing();
            subIndex_doneEditing();
        }

        private void objectIndex_doneEditing()
        {
            if (Validator.GetResult(nameof(this.ObjectIndexInput)).IsValid)
            {
                ObjectIndex = ObjectIndexInputVal.Value;
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                // The field is set directly, so the input setter does not run again. No
                // PropertyChanged is raised for the input, and only the rule is checked again.
                _objectIndexInput = ObjectIndex.ToString("X");
                Validator.Validate(nameof(this.ObjectIndexInput));
            }
        }

        private void subIndex_doneEditing()
        {
            if (Validator.GetResult(nameof(this.SubIndexInput)).IsValid)
            {
                SubIndex = SubIndexInputVal.Value;
            }
            else
            {
                _messageBoxService.ShowDialogue(LAN.INPUT_VAL_NOT_VALID);
                // Like the object index, this bypasses the setter, resets the text to the stored
                // subindex in hex, and only runs the rule again.
                _subIndexInput = SubIndex.ToString("X");
                Validator.Validate(nameof(this.SubIndexInput));
            }
        }
        #region Value
        string _writeValueTextInput;
        string _initialValueTextInput;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _objectIndexInput;
        private string _subIndexInput;

        /// <summary>
        /// Default initial value of an SDO INIT command
        /// </summary>
        public static readonly string DEFAULT_SDO_INITIAL_VALUE = "0";
        /// <summary>
        /// For hex array input display format Default
        /// </summary>
        public static readonly string DEFAULT_SDO_INITIAL_VALUE_FOR_ARRAY_HEX = "00";
        /// <summary>
        /// For dec array input display format Default
        /// </summary>
        public static readonly string DEFAULT_SDO_INITIAL_VALUE_FOR_ARRAY_DEC = "0";
        #endregion
    }
}
