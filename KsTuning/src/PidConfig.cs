/*
 * Creates the thirteen settings of one PID loop in the constructor and exposes them as get-only
 * properties, so which settings exist and what each is keyed by stay fixed for the object's life.
 * All of them share one DisableDiffWhenOffline built from the given online info. Eleven hold
 * doubles and two hold bools. Ten of the doubles get ToNullableDouble and a lambda that calls the
 * validator, while JerkFeedforwardGain and the bools use the shorter Setting constructor. The
 * lambdas capture axisConfigValidator and call it only when a value is validated, so a null
 * validator fails at that point rather than during construction.
 */
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;

using static RennoLix.KINGSTAR.AppCore.KNullableHelper;

namespace KsTuning
{
    /// <summary>
    /// Holds one PID loop's settings, each keyed by this instance's name plus the property name, so
    /// two instances with different names keep separate keys.
    /// </summary>
    public class PidConfig : PropertyChangedBase, ISettingsContainer
    {
        /// <summary>
        /// Prefix that ModuleConfig.GetName combines with each property name to form a setting's
        /// key.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// nameof keeps each key tied to its property, so renaming a property changes the name
        /// passed to GetName and with it that setting's key.
        /// </summary>
        public PidConfig(IOnlineInfo onlineInfo, string name, IAxisConfigValidator axisConfigValidator)
        {
            this._name = name;
            // One shared diff policy for every setting here, so all of them stop or resume
            // reporting config-versus-actual differences together as the online state changes.
            var disableDiff = new DisableDiffWhenOffline(onlineInfo);

            // Every numeric gain except JerkFeedforwardGain goes through the same PID input
            // validator and the nullable-double conversion.
            this.ProportionalGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(ProportionalGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            // Each gain gets its own lambda, though all call the same Validate_PidInputValue;
            // giving one gain a different rule means changing only its lambda.
            this.DerivativeGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(DerivativeGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.AccelerationFeedforwardGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(AccelerationFeedforwardGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.DecelerationFeedforwardGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(DecelerationFeedforwardGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.VelocityFeedforwardGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(VelocityFeedforwardGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.IntegralGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(IntegralGain)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            // The two bool settings are built with only the diff policy and the key, with no
            // conversion or validator.
            this.DerivativeUseInternalPosition = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(DerivativeUseInternalPosition)));

            this.IntegralGainReducedOnly = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(IntegralGainReducedOnly)));

            // ReducedGainDelay through FeedbackDelay are not named as gains yet use the same
            // conversion and PID validator as the gains above.
            this.ReducedGainDelay = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(ReducedGainDelay)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.ReducedGainFactor = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(ReducedGainFactor)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.IntegralErrorLimit = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(IntegralErrorLimit)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            this.FeedbackDelay = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(FeedbackDelay)), ToNullableDouble()
                , inputValue => axisConfigValidator.Validate_PidInputValue(inputValue));

            // Built with neither the nullable conversion nor the PID validator, unlike the other
            // numeric gains.
            this.JerkFeedforwardGain = new Setting<double>(disableDiff, ModuleConfig.GetName(_name, nameof(JerkFeedforwardGain)));
        }

        /// <summary>
        /// Get-only, so a caller changes a value through the Setting it gets here and cannot swap
        /// the Setting itself.
        /// </summary>
        public Setting<double> ProportionalGain { get; }

        public Setting<double> DerivativeGain { get; }

        public Setting<double> AccelerationFeedforwardGain { get; }

        public Setting<double> DecelerationFeedforwardGain { get; }

        public Setting<double> VelocityFeedforwardGain { get; }

        public Setting<double> IntegralGain { get; }

        public Setting<bool> DerivativeUseInternalPosition { get; }

        public Setting<bool> IntegralGainReducedOnly { get; }

        public Setting<double> ReducedGainDelay { get; }

        public Setting<double> ReducedGainFactor { get; }

        public Setting<double> IntegralErrorLimit { get; }

        public Setting<double> FeedbackDelay { get; }

        public Setting<double> JerkFeedforwardGain { get; }
    }
}
