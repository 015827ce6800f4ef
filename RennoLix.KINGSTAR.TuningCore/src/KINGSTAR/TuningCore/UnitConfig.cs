/*
 * Groups a numerator, a denominator and an invert flag as a setting container, each named under
 * the given parent name, e.g. "Unit/Numerator". Implementing ISettingsContainer lets
 * GetInnerSettings descend into it when it is exposed as a property.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore {
    public class UnitConfig : PropertyChangedBase, ISettingsContainer {
        readonly string _name;
        public UnitConfig(IAxisModel axis, string name, IAxisConfigValidator axisConfigValidator) {
            _name = name;

            // One pair of gate objects built from the axis is shared by all three settings.
            var disableDiffWhenOfflineOrManual = new DisableDiffWhenOfflineOrManual(axis);
            var disableErrorWhenManual = new DisableErrorWhenManual(axis);

            Numerator = new Setting<double>(
                disableDiffWhenOfflineOrManual,
                disableErrorWhenManual,
                ModuleConfig.GetName(_name, nameof(Numerator)),
                KNullableHelper.ToNullableDouble(),
                axisConfigValidator.Validate_UnitNumerator);


            Denominator = new Setting<double>(
                disableDiffWhenOfflineOrManual,
                disableErrorWhenManual,
                ModuleConfig.GetName(_name, nameof(Denominator)),
                KNullableHelper.ToNullableDouble(),
                axisConfigValidator.Validate_UnitDenominator);

            // Invert gets no text parser or validator, unlike the two numeric settings.
            Invert = new Setting<bool>(
                disableDiffWhenOfflineOrManual,
                disableErrorWhenManual,
                ModuleConfig.GetName(_name, nameof(Invert)));

        }

        public Setting<double> Numerator { get; }
        public Setting<double> Denominator { get; }
        public Setting<bool> Invert { get; }

    }
}
