/*
 * A tree-grid row for one SDO entry, addressed by index and subindex, holding its metadata and its
 * most recently read value. Create builds an item from an SdoObjectInfo. The constructor sets the
 * metadata through private setters and formats the hex index text once. UpdateCurrentValue reads
 * the entry from a module according to SdoType, stores the value in the matching typed property
 * with a display string, and returns a result. Read errors are logged, marked through
 * SetCurrentValueToReadFailed and returned in that result. Each setter raises PropertyChanged only
 * when the value really changes, and AddChild builds the hierarchy.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Common.Wpf.Data;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using AppConfig = RennoLix.KINGSTAR.TuningCore.AppConfig;
using KsLanguage;
using log4net;

namespace KsTuning
{
    public class SdoItem : TreeGridElement, ISdoUpdatable, ITreeElement<SdoItem>, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger is keyed by the declaring type and shared by all instances.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The raw access type is kept beside AccessBindingItem because UpdateCurrentValue checks
        /// it to skip write-only entries.
        /// </summary>
        private readonly CoeAccessType _access;

        private uint _index;
        private uint _subIndex;
        private string _indexText;
        private SdoDataType? _sdoType;
        private string _typeText;
        private int _bitSize;
        private double? _currentNumericValue;
        private string _currentStringValue;
        private byte[] _currentByteArrayValue;
        private string _currentValueDisplayText;
        private bool _isCurrentValueReadFailed;
        private string _name;
        private BindingItem _accessBindingItem;

        /// <summary>
        /// Assignments go through the private setters. A value equal to the field default, such as
        /// index 0 or a null name, raises no change event.
        /// </summary>
        public SdoItem(uint index, uint subIndex, bool hasChildren, string name,
            CoeAccessType access, SdoDataType? sdoType, SdoArrayElementType? arrayElementType,
            string typeText, int bitSize)
        {
            Index = index;
            SubIndex = subIndex;
            Name = name;
            AccessBindingItem = access.ToBindingItem();

            _access = access;
            SdoType = sdoType;
            ArrayElementType = arrayElementType;
            TypeText = typeText;
            BitSize = bitSize;
            // IndexText is computed only here. The setters are private and nothing else
            // recalculates it.
            IndexText = getIndexString(Index, SubIndex);
            HasChildren = hasChildren;
        }

        /// <summary>
        /// Maps the object info fields one to one. The only derived argument is the array element
        /// type, which the helper takes from EsiBaseType.
        /// </summary>
        public static SdoItem Create(uint index, uint subIndex, bool hasChildren, SdoObjectInfo objectInfo)
        {
            return new SdoItem(index, subIndex, hasChildren, objectInfo.Name, objectInfo.Access, objectInfo.SdoType,
                EsiBaseTypeHelper.GetArrayElementType(objectInfo.EsiBaseType), objectInfo.TypeText, objectInfo.BitSize);
        }

        public uint Index
        {
            get => _index;

            private set
            {
                if (_index == value)
                {
                    return;
                }

                _index = value;
                // ObjectIndex is derived from Index, so bindings to it are refreshed too.
                RaisePropertyChanged(nameof(ObjectIndex));
                RaisePropertyChanged(nameof(Index));
            }
        }

        public uint SubIndex
        {
            get => _subIndex;

            private set
            {
                if (_subIndex == value)
                {
                    return;
                }

                _subIndex = value;
                // The explicit-interface property has its own name, so bindings to
                // ISdoUpdatable.SubIndex need this separate notification.
                RaisePropertyChanged("RennoLix.KINGSTAR.TuningCore.ISdoUpdatable.SubIndex");
                RaisePropertyChanged(nameof(SubIndex));
            }
        }

        public string IndexText
        {
            get => _indexText;

            private set
            {
                if (string.Equals(_indexText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _indexText = value;
                RaisePropertyChanged(nameof(IndexText));
            }
        }

        public SdoDataType? SdoType
        {
            get => _sdoType;

            private set
            {
                if (_sdoType == value)
                {
                    return;
                }

                _sdoType = value;
                RaisePropertyChanged(nameof(SdoType));
            }
        }

        /// <summary>
        /// A get-only property set once in the constructor, so it never raises a change.
        /// </summary>
        public SdoArrayElementType? ArrayElementType { get; }

        public string TypeText
        {
            get => _typeText;

            private set
            {
                if (string.Equals(_typeText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _typeText = value;
                RaisePropertyChanged(nameof(TypeText));
            }
        }

        public int BitSize
        {
            get => _bitSize;

            private set
            {
                if (_bitSize == value)
                {
                    return;
                }

                _bitSize = value;
                RaisePropertyChanged(nameof(BitSize));
            }
        }

        public double? CurrentNumericValue
        {
            get => _currentNumericValue;

            private set
            {
                // Nullable.Equals treats two nulls as equal and null versus a number as different.
                if (Nullable.Equals(_currentNumericValue, value))
                {
                    return;
                }

                _currentNumericValue = value;
                RaisePropertyChanged(nameof(CurrentNumericValue));
            }
        }

        public string CurrentStringValue
        {
            get => _currentStringValue;
            
            private set
            {
                if (string.Equals(_currentStringValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                _currentStringValue = value;
                RaisePropertyChanged(nameof(CurrentStringValue));
            }
        }

        public byte[] CurrentByteArrayValue
        {
            get => _currentByteArrayValue;

            private set
            {
                // For arrays, Equals compares references. A new array holding the same bytes still
                // counts as a change and notifies.
                if (Equals(_currentByteArrayValue, value))
                {
                    return;
                }

                _currentByteArrayValue = value;
                RaisePropertyChanged(nameof(CurrentByteArrayValue));
            }
        }

        public string CurrentValueDisplayText
        {
            get => _currentValueDisplayText;

            private set
            {
                if (string.Equals(_currentValueDisplayText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _currentValueDisplayText = value;
                RaisePropertyChanged(nameof(CurrentValueDisplayText));
            }
        }

        public bool IsCurrentValueReadFailed
        {
            get => _isCurrentValueReadFailed;
            // Unlike the other setters this one is public, so code outside the item can set or
            // clear the failure flag.
            set
            {
                if (_isCurrentValueReadFailed == value)
                {
                    return;
                }

                _isCurrentValueReadFailed = value;
                RaisePropertyChanged(nameof(IsCurrentValueReadFailed));
            }
        }

        public string Name
        {
            get => _name;

            private set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public BindingItem AccessBindingItem
        {
            get => _accessBindingItem;

            private set
            {
                if (Equals(_accessBindingItem, value))
                {
                    return;
                }

                _accessBindingItem = value;
                RaisePropertyChanged(nameof(AccessBindingItem));
            }
        }

        /// <summary>
        /// The unchecked cast keeps the low 16 bits, so an Index of 0x12345 becomes 0x2345.
        /// </summary>
        public ushort ObjectIndex => (ushort)Index;

        /// <summary>
        /// The interface exposes the subindex as a byte, which keeps the low 8 bits, while the
        /// public SubIndex stays a uint.
        /// </summary>
        byte ISdoUpdatable.SubIndex => (byte)SubIndex;

        /// <summary>
        /// The format has no prefix or padding. Index 0x6060 with subindex 0 gives "6060:0".
        /// </summary>
        private static string getIndexString(uint index, uint subIndex)
        {
            return string.Format("{0:X}:{1:X}", index, subIndex);
        }

        /// <summary>
        /// Returns a result holding 0 on success, the KsException error, or the text of any other
        /// exception. Each read passes the configured timeout, and all read methods receive the
        /// index and subindex cast to ushort and byte.
        /// </summary>
        public async Task<SdoReadResult> UpdateCurrentValue(IModule module)
        {
            // Write-only entries are never read. They count as success, and the failure flag is
            // cleared while the stored values stay as they were.
            if (_access == CoeAccessType.WO)
            {
                IsCurrentValueReadFailed = false;
                return new SdoReadResult(0);
            }
            try
            {
                // A SdoType outside these cases, including null, matches nothing. Nothing is read,
                // and the method still clears the failure flag and reports success.
                switch (SdoType)
                {
                    case SdoDataType.Byte:
                        byte valByte = await module.ReadSdoByte((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valByte;
                        // Integer types are shown as hex and then decimal, so a byte of 200 gives
                        // "0xC8 (200)".
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valByte, valByte);
                        break;
                    case SdoDataType.SByte:
                        sbyte valSByte = Convert.ToSByte(await module.ReadSdoSByte((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true));
                        CurrentNumericValue = valSByte;
                        // Hex formatting of a negative sbyte uses its own 8-bit width, so -1 gives
                        // "0xFF (-1)".
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valSByte, valSByte);
                        break;
                    case SdoDataType.Int16:
                        short valShort = await module.ReadSdoInt16((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valShort;
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valShort, valShort);
                        break;
                    case SdoDataType.Int32:
                        int valInt = await module.ReadSdoInt32((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valInt;
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valInt, valInt);
                        break;
                    case SdoDataType.UInt16:
                        ushort valUShort = await module.ReadSdoUInt16((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valUShort;
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valUShort, valUShort);
                        break;
                    case SdoDataType.UInt32:
                        uint valUInt = await module.ReadSdoUInt32((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valUInt;
                        CurrentValueDisplayText = string.Format("0x{0:X} ({1})", valUInt, valUInt);
                        break;
                    case SdoDataType.Single:
                        float valFloat = await module.ReadSdoSingle((ushort)Index, (byte)SubIndex, false)
                            .GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentNumericValue = valFloat;
                        // Single values get only the default ToString, with no hex form.
                        CurrentValueDisplayText = valFloat.ToString();
                        break;
                    case SdoDataType.String:
                        string valString = await module.ReadSdoString((ushort)Index, (byte)SubIndex, false,
                            SdoInitCommand.DEFAULT_STRING_SDO_ENCODING_2,
                            64).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        // The string and byte-array cases set only their own typed property. Any
                        // earlier CurrentNumericValue is left in place.
                        CurrentStringValue = valString;
                        CurrentValueDisplayText = valString;
                        break;
                    case SdoDataType.ByteArray:
                        // Integer division drops partial bytes, so a BitSize of 12 reads 1 byte
                        // and a BitSize of 7 reads 0.
                        int byteSize = BitSize / 8;
                        byte[] valByteArray = await module.ReadSdoBuffer((ushort)Index, (byte)SubIndex,
                            false, byteSize).GetValueAsync(AppConfig.GetSdoItemTimeoutInMillisecond, true);
                        CurrentByteArrayValue = valByteArray;
                        // The buffer is turned into display text in decimal format, using the same
                        // byte count that was requested from the module.
                        CurrentValueDisplayText = SdoInitCommand.ByteArrayToValueText(valByteArray,
                            RennoLix.KINGSTAR.ProjectLoader.SdoDataFormat.Decimal, byteSize, false);
                        break;
                }

                // This line is reached after a successful read or an unmatched type, and it clears
                // any earlier failure.
                IsCurrentValueReadFailed = false;
            }
            catch (KsException e)
            {
                // For KsException, both the object address and the translated error are logged,
                // and the error itself goes into the result.
                _logger.Error(string.Format("Read SDO object {0:X}:{1:X} of type {2} failed", Index, SubIndex, SdoType));
                _logger.Error(e.Error.ToTranslationWithOriginalValue() + "::" + e);
                SetCurrentValueToReadFailed();
                return new SdoReadResult(e.Error);
            }
            catch (Exception e)
            {
                // For any other exception, the full exception text goes into the result instead of
                // an error code.
                _logger.Error(string.Format("Read SDO object {0:X}:{1:X} of type {2} failed", Index, SubIndex, SdoType));
                _logger.Error(e.ToString());
                SetCurrentValueToReadFailed();
                return new SdoReadResult(e.ToString());
            }
            // The value 0 marks success, the same as on the write-only path.
            return new SdoReadResult(0);
        }

        /// <summary>
        /// This sets the localized failure text and the flag. The last typed value is left as it
        /// was, so bindings to it still show stale data.
        /// </summary>
        public void SetCurrentValueToReadFailed()
        {
            CurrentValueDisplayText = LAN.READ_FAILED;
            IsCurrentValueReadFailed = true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyname)
        {
            // The null-conditional invoke does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Appends to the Children collection inherited from TreeGridElement. No parent link is set
        /// here.
        /// </summary>
        public void AddChild(SdoItem child)
        {
            Children.Add(child);
        }
    }
}
