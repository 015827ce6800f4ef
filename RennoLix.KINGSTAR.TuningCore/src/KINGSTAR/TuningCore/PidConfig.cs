/*
 * Builds one PID gain set as twelve settings, each created once in the constructor and exposed
 * through a get-only property. Each setting's name comes from ModuleConfig.GetName with this set's
 * name and the gain's key. All twelve settings receive the same two policy objects, built from the
 * axis. The nine double settings other than KJ also get a nullable double parser and a callback
 * that passes the raw text to the validator's PID input check, while the two bool settings get
 * neither.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Gain settings for one named PID set. Each setting's name is built from this set's name, so
    /// setting names stay unique per set.
    /// </summary>
    public class PidConfig : PropertyChangedBase, ISettingsContainer
    {
        /// <summary>
        /// Read only in the constructor to build setting names, and readonly, so those names are
        /// fixed once the set is built.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// The axis is used only to build the two policy objects. The validator is captured in
        /// lambdas, so its check runs whenever a setting calls the callback, not while the
        /// constructor runs.
        /// </summary>
        public PidConfig(IAxisModel axis, string name, IAxisConfigValidator axisConfigValidator)
        {
            _name = name;

            // One pair of diff and error policies is shared by every gain setting, so offline or
            // manual axis state affects them all the same way.
            var disableDiffWhenOfflineOrManual = new DisableDiffWhenOfflineOrManual(axis);
            var disableErrorWhenManual = new DisableErrorWhenManual(axis);

            // Each numeric gain uses the same rule: a parsed value of zero or more.
            KP = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KP"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            // Each gain gets its own lambda, but every lambda calls the same
            // Validate_PidInputValue on the same validator instance.
            KD = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KD"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            KAA = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KAA"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            KAD = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KAD"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            KV = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KV"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            KI = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual, ModuleConfig.GetName(_name, "KI"),
                KNullableHelper.ToNullableDouble(), textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            // Bool settings take only the shared policies, their name and a trailing null, with no
            // parser or validation callback.
            KDUseSecondEncoder = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "KDUseSecondEncoder"), null);
            KIStoppedOnly = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "KIStoppedOnly"), null);
            // The delay, the factor and the percent limit are checked by the same validator method
            // as the gains, not by a rule of their own.
            ReducedGainsDelay = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "ReducedGainsDelay"), KNullableHelper.ToNullableDouble(),
                textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            RgFactor = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "RgFactor"), KNullableHelper.ToNullableDouble(),
                textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            KILimitPercent = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "KILimitPercent"), KNullableHelper.ToNullableDouble(),
                textInput => axisConfigValidator.Validate_PidInputValue(textInput), null);
            // KJ is created without a parser or validator, unlike the other numeric gains.
            KJ = new Setting<double>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "KJ"), null);
        }

        /// <summary>
        /// Get-only properties, so a caller cannot replace a setting and always works with the
        /// object created in the constructor.
        /// </summary>
        public Setting<double> KP { get; }
        public Setting<double> KD { get; }
        public Setting<double> KAA { get; }
        public Setting<double> KAD { get; }
        public Setting<double> KV { get; }
        public Setting<double> KI { get; }
        public Setting<bool> KDUseSecondEncoder { get; }
        public Setting<bool> KIStoppedOnly { get; }
        public Setting<double> ReducedGainsDelay { get; }
        public Setting<double> RgFactor { get; }
        public Setting<double> KILimitPercent { get; }
        public Setting<double> KJ { get; }
    }
}
