/*
 * Wraps one KSPdo so its maximum entry count can be edited as text, validated and written back to
 * the PDO.
 */
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class PdoAdvEditVM : InputErrorRevertableVM
    {
        public PdoAdvEditVM(ESIParser.KSPdo kSPdo)
        {
            this.KSPdo = kSPdo;

            // Accepts 0 to 2000 with both limits included; the lambda in the binding below is what
            // stores an accepted value in KSPdo.MaxEntryCount.
            this.MaxEntryCount = Setting<int>.CreateIntSetting("MaxEntryCount", input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, 2000, IncludeLimit.MinAndMax));
            this.MaxEntryCount.SetConfigAndInput(KSPdo.MaxEntryCount);
            this.BindSetting(MaxEntryCount, "MaxEntryCountInput", newValue => KSPdo.MaxEntryCount = newValue);

            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public ESIParser.KSPdo KSPdo { get; }

        public Setting<int> MaxEntryCount { get; }

        string maxEntryCountInput;

        public string MaxEntryCountInput
        {
            get => maxEntryCountInput; set
            {
                if (maxEntryCountInput == value)
                    return;

                maxEntryCountInput = value;

                this.RaisePropertyChanged(nameof(MaxEntryCountInput));
            }
        }
    }
}
