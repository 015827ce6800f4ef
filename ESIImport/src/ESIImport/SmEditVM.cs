/*
 * Each row wraps one ISmModel for editing. Its four text properties are bound to Settings. Each
 * setting checks the text, and a value that passes is written back to the ESI sync manager taken
 * from the model's DeviceSm. The row also tracks whether it is the last one in the shared row
 * list, which it recomputes when the model's Index changes.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// One sync manager row in the advanced settings: its start address and control byte in hex,
    /// its default and minimum sizes in bytes, written to the ESI sync manager when valid.
    /// </summary>
    public class SmEditVM : InputErrorRevertableVM, IMovableItems
    {
        /// <summary>
        /// The full row list this row belongs to; IsLastItem compares its count with this row's
        /// index.
        /// </summary>
        private readonly SmartCollection<SmEditVM> _allSms;
        private string _startAddress;
        private string _controlByte;
        private string _defaultSize;
        private string _minSize;

        public SmEditVM(ISmModel sm, SmartCollection<SmEditVM> allSms)
        {
            SmModel = sm;
            _allSms = allSms;
            // Captured once, so every write-back lambda below targets the ESI sync manager the
            // model held at construction.
            var deviceSm = sm.DeviceSm;

            // Each setting follows the same three steps: create it with its rule, load the ESI
            // value as both stored config and input text, then bind it to its string property and
            // to a write into deviceSm.
            StartAddressSetting = Setting<uint>.CreateHexUintSetting(nameof(StartAddress), input => RuleResultHelper.AssertUintHex(input));
            StartAddressSetting.SetConfigAndInput(deviceSm.StartAddress);
            BindSetting(StartAddressSetting, nameof(StartAddress), newValue => deviceSm.StartAddress = newValue);

            ControlByteSetting = Setting<uint>.CreateHexUintSetting(nameof(ControlByte), input => RuleResultHelper.AssertUintHex(input));
            ControlByteSetting.SetConfigAndInput(deviceSm.ControlByte);
            BindSetting(ControlByteSetting, nameof(ControlByte), newValue => deviceSm.ControlByte = newValue);

            // A size must parse as an int from 0 to 65535, both limits included; for example 65536
            // or "abc" fails the rule, while 512 passes and is cast to uint on write.
            DefaultSizeSetting = Setting<int>.CreateIntSetting(nameof(DefaultSize), input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, ushort.MaxValue, IncludeLimit.MinAndMax));
            DefaultSizeSetting.SetConfigAndInput((int)deviceSm.DefaultSize);
            BindSetting(DefaultSizeSetting, nameof(DefaultSize), newValue => deviceSm.DefaultSize = (uint)newValue);

            MinSizeSetting = Setting<int>.CreateIntSetting(nameof(MinSize), input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, ushort.MaxValue, IncludeLimit.MinAndMax));
            MinSizeSetting.SetConfigAndInput((int)deviceSm.MinSize);
            BindSetting(MinSizeSetting, nameof(MinSize), newValue => deviceSm.MinSize = (uint)newValue);

            // A reorder changes Index, so IsLastItem is raised again for any binding on it.
            SmModel.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(IsLastItem)), nameof(ISmModel.Index));
            // Gathered by reflection after all four settings are assigned; run earlier, a
            // still-null setting property would be left out.
            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public ISmModel SmModel { get; }

        public SmType Type => SmModel.Type;

        public Setting<uint> StartAddressSetting { get; }
        public Setting<uint> ControlByteSetting { get; }
        public Setting<int> DefaultSizeSetting { get; }
        public Setting<int> MinSizeSetting { get; }

        public string StartAddress
        {
            get => _startAddress;
            set
            {
                if (_startAddress == value) return;
                _startAddress = value;
                RaisePropertyChanged(nameof(StartAddress));
            }
        }

        public string ControlByte
        {
            get => _controlByte;
            set
            {
                if (_controlByte == value) return;
                _controlByte = value;
                RaisePropertyChanged(nameof(ControlByte));
            }
        }

        public string DefaultSize
        {
            get => _defaultSize;
            set
            {
                if (_defaultSize == value) return;
                _defaultSize = value;
                RaisePropertyChanged(nameof(DefaultSize));
            }
        }

        public string MinSize
        {
            get => _minSize;
            set
            {
                if (_minSize == value) return;
                _minSize = value;
                RaisePropertyChanged(nameof(MinSize));
            }
        }

        public int GetIndex()
        {
            return SmModel.Index;
        }

        /// <summary>
        /// Index is compared zero-based; with 4 rows, the row at index 3 is last since 3 + 1 == 4.
        /// </summary>
        public bool IsLastItem => GetIndex() + 1 == _allSms.Count;
    }
}
