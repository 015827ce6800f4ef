/*
 * View model for the position tuning tab. It gives the base class the position part of the tuning
 * view, creates a position response tester and records whether position mode is supported. It
 * watches the velocity and torque PID panels and sets a message when either differs (IsDiff) or
 * has input errors. Its own PID and mode overrides are inert: a new empty PID object, no step or
 * curve/jog mode, empty visible-variable lists, no auto-tune mode, disabled PID actions, and a
 * revert and reset that do nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace KsTuning
{
    public class PosTuningVM : AxisTuningVM
    {
        public PosTuningVM(TuningUI tuningUI, AxisTuningVmDependencies dependencies)
            : base(tuningUI.PositionTuningUI, dependencies)
        {
            ResponseTestingVM = new PosResponseTestingVM(this, dependencies);

            _tuningUI = tuningUI;
            // Both panels share one handler, which re-reads both panels on every relevant change,
            // regardless of which panel raised it.
            _tuningUI.TorqueTuningUI.PidSettingsUI.PropertyChanged += PidUI_PropertyChanged;
            _tuningUI.VelocityTuningUI.PidSettingsUI.PropertyChanged += PidUI_PropertyChanged;

            // The message is empty when position mode is supported; the flag below comes from the
            // same check.
            ControlModeNotSupportedMessage = dependencies.AxisUiControlModeMgr.IsPositionModeSupported ? "" : LAN.POS_MODE_NOT_SUPPORTED;
            IsCurrentControlModeSupported = dependencies.AxisUiControlModeMgr.IsPositionModeSupported;
        }

        private readonly TuningUI _tuningUI;

        private void PidUI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string message = null;

            var velPidUi = _tuningUI.VelocityTuningUI.PidSettingsUI;
            var torPidUi = _tuningUI.TorqueTuningUI.PidSettingsUI;

            // Only changes to IsDiff or HasInputErrors recompute the message; other properties
            // leave it unchanged.
            switch (e.PropertyName)
            {
                case nameof(UiNode.IsDiff):
                case nameof(UiNode.HasInputErrors):

                    if (velPidUi.IsDiff && torPidUi.IsDiff)
                    {
                        message = LAN.VEL_TOR_PID_IS_DIFF;
                    }
                    else if (velPidUi.IsDiff)
                    {
                        message = LAN.VEL_PID_IS_DIFF;
                    }
                    else if (torPidUi.IsDiff)
                    {
                        message = LAN.TOR_PID_IS_DIFF;
                    }

                    // The error checks run after the diff checks and overwrite their message, so
                    // input errors take priority. For example, a differing velocity PID plus a
                    // torque PID with errors gives TOR_PID_IS_ERROR.
                    if (velPidUi.HasInputErrors && torPidUi.HasInputErrors)
                    {
                        message = LAN.VEL_TOR_PID_IS_ERROR;
                    }
                    else if (velPidUi.HasInputErrors)
                    {
                        message = LAN.VEL_PID_IS_ERROR;
                    }
                    else if (torPidUi.HasInputErrors)
                    {
                        message = LAN.TOR_PID_IS_ERROR;
                    }

                    // Null when neither panel differs nor has errors, which clears the message.
                    OtherPidDiffOrErrorMessage = message;
                    break;

                default:
                    break;
            }
        }

        protected override McPidSettings Pid { get { return _pid; } }
        /// <summary>
        /// A fresh settings object that is not taken from the axis.
        /// </summary>
        private readonly McPidSettings _pid = new McPidSettings();

        public override bool IsPidTuningActionsEnabled
        {
            // PID tuning actions are always disabled on this tab.
            get { return false; }
        }

        /// <summary>
        /// modeNotSet for both modes: this tab has no step, curve or jog control mode of its
        /// own.
        /// </summary>
        public override McControlMode CurveAndJogControlMode { get { return McControlMode.modeNotSet; } }

        public override McControlMode StepControlMode { get { return McControlMode.modeNotSet; } }

        /// <summary>
        /// Each access returns a new empty list.
        /// </summary>
        protected override List<KsLogVariable> StepVisibleVariables { get { return new List<KsLogVariable>(); } }

        protected override List<KsLogVariable> CurveAndJogVisibleVariables { get { return new List<KsLogVariable>(); } }

        public override AutoTuneControlMode? AutoTuneControlMode { get { return null; } }

        /// <summary>
        /// There is nothing to revert, so it completes at once.
        /// </summary>
        public override Task RevertInvalidInput_and_SetToModel() { return Task.CompletedTask; }

        public override void ResetAllPidParams()
        {
        }
    }
}
