/*
 * Holds one unit-scaling group (enable, numerator, denominator, reverse) whose setting names are
 * prefixed with the given name. All four settings share one offline diff policy. The numerator and
 * denominator also convert input to nullable doubles and pass each input value to the axis
 * validator.
 */
using KsLanguage;
using static RennoLix.KINGSTAR.AppCore.KNullableHelper;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class UnitConfig : PropertyChangedBase, ISettingsContainer
    {
        private readonly string _name;

        public UnitConfig(IOnlineInfo onlineInfo, string name, IAxisConfigValidator axisConfigValidator)
        {
            this._name = name;
            // One policy instance is shared by all four settings, so they all follow the same
            // online state.
            var disableDiff = new DisableDiffWhenOffline(onlineInfo);

            this.Enable = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(Enable)));

            // Only the numerator and denominator get a converter and a validator. Each input value
            // is forwarded to the validator method for that field.
            this.Numerator = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(Numerator)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_UnitNumerator(inputValue));

            this.Denominator = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(Denominator)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_UnitDenominator(inputValue));

            // Like Enable, Reverse is a boolean and gets no converter or validator.
            this.Reverse = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(Reverse)));
        }

        public Setting<bool> Enable { get; }

        public Setting<double> Numerator { get; }

        public Setting<double> Denominator { get; }

        public Setting<bool> Reverse { get; }
    }
}
