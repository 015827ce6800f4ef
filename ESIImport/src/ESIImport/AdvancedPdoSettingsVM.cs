/*
 * Builds the editor for a process data's advanced PDO settings: an entry alignment in bits and a
 * maximum byte size, each validated as text input and written back to KSProcessData, plus one
 * PdoAdvEditVM per transmit and receive PDO. Each setting is created, seeded from KSProcessData
 * and then bound to its input property, in that order. A listener on KSProcessData sets the
 * maximum size input to "0" whenever fixed 8-byte mode is switched on.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace ESIImport
{
    public class AdvancedPdoSettingsVM : InputErrorRevertableVM
    {
        public AdvancedPdoSettingsVM(ESIParser.KSProcessData kSProcessData, ESIBase.PdoDir pdoDir)
        {
            this.KSProcessData = kSProcessData;
            this.IsInput = pdoDir == ESIBase.PdoDir.Rx;

            // The rule accepts 1 to 2000 with both limits included, so 0 is rejected here although
            // MaximumSize accepts it.
            this.Alignment = Setting<int>.CreateIntSetting("Alignment", input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 1, 2000, IncludeLimit.MinAndMax));
            this.Alignment.SetConfigAndInput(KSProcessData.PdoEntryAlignmentInBit);
            // The lambda is the only code here that stores a new alignment in KSProcessData; the
            // string names the property that holds the typed text.
            this.BindSetting(Alignment, "AlignmentInput", newValue => KSProcessData.PdoEntryAlignmentInBit = newValue);

            this.MaximumSize = Setting<int>.CreateIntSetting("MaximumSize", input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, 200000, IncludeLimit.MinAndMax));
            this.MaximumSize.SetConfigAndInput(KSProcessData.PdoMaximumBytes);
            this.BindSetting(MaximumSize, "MaximumSizeInput", newValue => KSProcessData.PdoMaximumBytes = newValue);

            // 固定8字节模式不支持最大字节数配置
            this.KSProcessData.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(KSProcessData.PdoFixed8Bytes))
                {
                    if (this.KSProcessData.PdoFixed8Bytes)
                        MaximumSizeInput = "0";
                }
            };

            // TxPdo fills InputPDOs and RxPdo fills OutputPDOs, with one edit model per PDO in
            // list order.
            this.InputPDOs = KSProcessData.TxPdo.Select(a => new PdoAdvEditVM(a)).ToList();
            this.OutputPDOs = KSProcessData.RxPdo.Select(a => new PdoAdvEditVM(a)).ToList();

            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public ESIParser.KSProcessData KSProcessData { get; }

        public bool IsInput { get; }

        public bool IsApiOrManualType
        {
            get
            {
                return KSProcessData.Type == ESIParser.PdoConfigType.Manual || KSProcessData.Type == ESIParser.PdoConfigType.API;
            }
        }

        public Setting<int> Alignment { get; }

        string alignmentInput;

        public string AlignmentInput
        {
            get => alignmentInput; set
            {
                if (alignmentInput == value)
                    return;

                alignmentInput = value;

                this.RaisePropertyChanged(nameof(AlignmentInput));
            }
        }

        public Setting<int> MaximumSize { get; }

        string maximumSizeInput;

        public string MaximumSizeInput
        {
            get => maximumSizeInput; set
            {
                if (maximumSizeInput == value)
                    return;

                maximumSizeInput = value;

                this.RaisePropertyChanged(nameof(MaximumSizeInput));
            }
        }

        public List<PdoAdvEditVM> InputPDOs { get; }

        public List<PdoAdvEditVM> OutputPDOs { get; }
    }
}
