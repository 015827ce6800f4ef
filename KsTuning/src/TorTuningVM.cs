/*
 * View model for the torque tuning tab. The constructor creates a torque response tester and flags
 * whether torque mode is supported. It hides the auto-tune settings behind a message when the
 * subsystem cycle is 0.001 or more. It also watches the velocity PID panel to report when that
 * panel differs or has input errors. The overrides point tuning at the axis torque PID: curve and
 * jog use direct torque mode and steps use direct position mode. Each has a fixed list of visible
 * log variables, and torque is the auto-tune mode.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Collections.Generic;

namespace KsTuning
{
    public class TorTuningVM : AxisTuningVM
    {
        public TorTuningVM(TuningUI tuningUI, AxisTuningVmDependencies dependencies)
            : base(tuningUI.TorqueTuningUI, dependencies)
        {
            ResponseTestingVM = new TorResponseTestingVM(this, dependencies);
            ControlModeNotSupportedMessage = dependencies.AxisUiControlModeMgr.IsTorqueModeSupported ? "" : LAN.TOR_MODE_NOT_SUPPORTED;
            IsCurrentControlModeSupported = dependencies.AxisUiControlModeMgr.IsTorqueModeSupported;

            // The comparison is inclusive, so a cycle of exactly 0.001 also counts as an issue.
            bool hasCycleTimeIssue = dependencies.SubsystemInfo.Cycle >= 0.001;
            // The message, its visibility, the auto-tune visibility and the hidden-settings
            // message all come from this one flag, so they always agree.
            MessageForCurrentControlMode = hasCycleTimeIssue ? LAN.TOR_AUT_TUNE_NEED_BELOW_1_MS : "";
            IsMessageForCurrentControlModeVisible = hasCycleTimeIssue;
            IsAutoTuneSettingVisible = !hasCycleTimeIssue;
            AutoTuneHiddenMessage = hasCycleTimeIssue ? LAN.AUTO_TUNE_DISABLED_CYCLE_TIME_TOO_LARGE : "";

            var velPid = tuningUI.VelocityTuningUI.PidSettingsUI;
            // Only the velocity panel is watched here. The error check runs second and overwrites
            // the diff message, so input errors take priority.
            velPid.PropertyChanged += (s, e) =>
            {
                string message = null;
                switch (e.PropertyName)
                {
                    case nameof(UiNode.IsDiff):
                    case nameof(UiNode.HasInputErrors):
                        if (velPid.IsDiff)
                        {
                            message = LAN.VEL_PID_IS_DIFF;
                        }

                        if (velPid.HasInputErrors)
                        {
                            message = LAN.VEL_PID_IS_ERROR;
                        }

                        // Null clears the message when the velocity PID neither differs nor has
                        // input errors.
                        OtherPidDiffOrErrorMessage = message;
                        break;
                }
            };
        }

        protected override McPidSettings Pid { get { return Axis.TorquePid; } }

        public override McControlMode CurveAndJogControlMode { get { return McControlMode.modeDirectTor; } }

        /// <summary>
        /// Steps use direct position mode even on the torque tab, while curve and jog use direct
        /// torque.
        /// </summary>
        public override McControlMode StepControlMode { get { return McControlMode.modeDirectPos; } }

        protected override List<KsLogVariable> StepVisibleVariables { get { return _stepVisibleVariables; } }

        protected override List<KsLogVariable> CurveAndJogVisibleVariables { get { return _curveAndJogVisibleVariables; } }

        public override AutoTuneControlMode? AutoTuneControlMode
        {
            get
            {
                return KsTuning.AutoTuneControlMode.Torque;
            }
        }

        public override void ResetAllPidParams()
        {
            // Defaults are taken from McPidSettings.DefaultTorquePid for the axis unit per
            // revolution.
            TuningUiForControlMode.ResetConfigValuesToDefault(McPidSettings.DefaultTorquePid(Axis.GetUnitPerRevolution()));
        }

        /// <summary>
        /// Static lists, so every instance returns the same list objects.
        /// </summary>
        private static readonly List<KsLogVariable> _stepVisibleVariables = new List<KsLogVariable>()
             {
                        KsLogVariable.logActualTorque,
                        KsLogVariable.logInterpolationPosition,
                        KsLogVariable.logInterpolationTorque
             };

        private static readonly List<KsLogVariable> _curveAndJogVisibleVariables = new List<KsLogVariable>()
             {
                 KsLogVariable.logActualTorque,
                 KsLogVariable.logActualVelocity,
                 KsLogVariable.logActualPosition,
                 KsLogVariable.logInterpolationTorque
             };
    }
}
