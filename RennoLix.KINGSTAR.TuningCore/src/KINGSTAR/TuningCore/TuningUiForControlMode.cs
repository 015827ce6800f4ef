/*
 * Builds the UI nodes for one control mode's tuning, made of a PID settings group plus the
 * feedback delay, and also a node describing a sensor mismatch. When a PidConfig exists,
 * PidSettingsUI reuses its Setting objects, so edits act on the config itself; otherwise it
 * creates placeholders that are always disabled. ResetConfigValuesToDefault pushes a given
 * McPidSettings into both the config and the input values. SensorEditNode watches the sensor's
 * settings and rebuilds its tooltip and diff flag on every child change.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Represents a tuning UI element for a specific control modes.
    /// </summary>
    public class TuningUiForControlMode : UiNode
    {
        /// <summary>
        /// Construct this with the specific pid.
        /// </summary>
        /// <param name="parent">the parent</param>
        /// <param name="pidConfig">the pid settings. This can be null if the control mode is unavailable.</param>
        /// <param name="feedbackDelaySetting">the feedback delay setting</param>
        public TuningUiForControlMode(IUiNode parent, PidConfig pidConfig, Setting<double> feedbackDelaySetting)
            : base(parent)
        {
            // pidConfig may be null, in which case PidSettingsUI creates placeholder settings.
            PidSettingsUI = new PidSettingsUI(this, pidConfig);
            FeedbackDelay = feedbackDelaySetting;
            WatchChildren(PidSettingsUI, FeedbackDelay);
        }

        public PidSettingsUI PidSettingsUI { get; }
        public Setting<double> FeedbackDelay { get; }
        /// <summary>
        /// Copies each of the eleven PID fields from pid into both config and input; on the
        /// position node these writes land in the placeholder settings.
        /// </summary>
        public void ResetConfigValuesToDefault(McPidSettings pid)
        {
            PidSettingsUI.KP.SetConfigAndInput(pid.KP); 
            PidSettingsUI.KD.SetConfigAndInput(pid.KD); 
            PidSettingsUI.KAA.SetConfigAndInput(pid.KAA); 
            PidSettingsUI.KAD.SetConfigAndInput(pid.KAD); 
            PidSettingsUI.KV.SetConfigAndInput(pid.KV); 
            PidSettingsUI.KI.SetConfigAndInput(pid.KI); 
            PidSettingsUI.KDUseSecondEncoder.SetConfigAndInput(pid.KDUseSecondEncoder); 
            PidSettingsUI.KIStoppedOnly.SetConfigAndInput(pid.KIStoppedOnly); 
            PidSettingsUI.ReducedGainsDelay.SetConfigAndInput(pid.ReducedGainsDelay); 
            PidSettingsUI.RgFactor.SetConfigAndInput(pid.RgFactor); 
            PidSettingsUI.KILimitPercent.SetConfigAndInput(pid.KILimitPercent);

            // The feedback delay is reset to a fixed 3 whatever pid holds; because TuningUI passes
            // one shared FeedbackDelay to all three nodes, this resets it for every mode.
            FeedbackDelay.SetConfigAndInput(3d);
        }
    }

    public class PidSettingsUI : UiNode
    {
        public PidSettingsUI(IUiNode parent, PidConfig pidConfig) : base(parent)
        {
            if(pidConfig != null)
            {
                KP = pidConfig.KP;
                KD = pidConfig.KD;
                KAA = pidConfig.KAA;
                KAD = pidConfig.KAD;
                KV = pidConfig.KV;
                KI = pidConfig.KI;
                KDUseSecondEncoder = pidConfig.KDUseSecondEncoder;
                KIStoppedOnly = pidConfig.KIStoppedOnly;
                ReducedGainsDelay = pidConfig.ReducedGainsDelay;
                RgFactor = pidConfig.RgFactor;
                KILimitPercent = pidConfig.KILimitPercent;
            }
            else
            {
                // if a pid settings object is not specified (for control modes which are not available)
                // then create a dummy object which is always disabled.
                var disableDiff = new DisableDiffAlways();
                // One disable object of each kind serves all eleven placeholders, and each
                // placeholder's name matches its property name.
                var disableError = new DisableErrorAlways();
                KP = new Setting<double>(disableDiff, disableError, "KP");
                KD = new Setting<double>(disableDiff, disableError, "KD");
                KAA = new Setting<double>(disableDiff, disableError, "KAA");
                KAD = new Setting<double>(disableDiff, disableError, "KAD");
                KV = new Setting<double>(disableDiff, disableError, "KV");
                KI = new Setting<double>(disableDiff, disableError, "KI");
                KDUseSecondEncoder = new Setting<bool>(disableDiff, disableError, "KDUseSecondEncoder");
                KIStoppedOnly = new Setting<bool>(disableDiff, disableError, "KIStoppedOnly");
                ReducedGainsDelay = new Setting<double>(disableDiff, disableError, "ReducedGainsDelay");
                RgFactor = new Setting<double>(disableDiff, disableError, "RgFactor");
                KILimitPercent = new Setting<double>(disableDiff, disableError, "KILimitPercent");
            }
          
            // Runs in both branches, so placeholders are watched just like real settings.
            WatchChildren(KP, KD, KAA, KAD, KV, KI, KDUseSecondEncoder, KIStoppedOnly, ReducedGainsDelay, RgFactor, KILimitPercent);
        }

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
    }


    public class SensorEditNode : UiNode
    {
        private readonly SwitchConfig _sensor;

        public SensorEditNode(IUiNode parent, SwitchConfig sensor) : base(parent)
        {
            _sensor = sensor;
            // Only these four settings are watched, and they are the ones DiffTooltip reads.
            WatchChildren(sensor.IsModuleSettingExist, sensor.ModuleType, sensor.Index, sensor.BitOffset);
        }

        public override string DiffTooltip
        {
            get
            {
                // With no diff the result is null. If the axis lacks a module setting, the not-set
                // text is returned only when the config has one, and null otherwise. Otherwise the
                // text describes the actual module type, index and bit offset.
                if (!IsDiff)
                    return null;
                if (!_sensor.IsModuleSettingExist.ActualValue)
                {
                    if (!_sensor.IsModuleSettingExist.ConfigValue)
                        return null;
                    return KsLanguage.LAN.SENSOR_NOT_SET_ON_AXIS;
                }

                return string.Format(KsLanguage.LAN.SENSOR_FOR_AXIS_IS,
                    SensorDescriptionGetter.GetStaticDesc(_sensor.ModuleType.ActualValue.Value, _sensor.Index.ActualValue,
                        _sensor.BitOffset.ActualValue));
            }
        }

        protected override void Child_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handling runs first; then the tooltip change is announced, and IsDiff is
            // set true only when a non-empty tooltip results.
            base.Child_PropertyChanged(sender, e);
            RaisePropertyChanged(nameof(DiffTooltip));
            IsDiff = !string.IsNullOrEmpty(DiffTooltip);
        }
    }
}
