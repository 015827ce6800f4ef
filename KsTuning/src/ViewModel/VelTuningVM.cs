/*
 * Velocity-loop variant of TuningVM: the base works on the velocity PID from TuningUI. Step tests
 * use hold-velocity mode and curve and jog use velocity mode, each with its own list of scope
 * variables. It also builds the matching velocity response-testing view model and reports when the
 * torque PID flags IsDiff or input errors.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using KScope;
using KsLanguage;
using System.Collections.Generic;

namespace KsTuning.ViewModel
{
    public class VelTuningVM : TuningVM
    {
        public VelTuningVM(TuningUI tuningUI, IAxisUiControlModeManager controlModeMgr, IAxisModel axis,
            ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader, IAxisConfig axisConfig,
            IAxisDownloadUploadVM axisDownloadUploadVM)
            : base(tuningUI.VelocityPid, axis, scopeVM, subsystemInfo, controlModeMgr, axisDownloader, axisDownloadUploadVM)
        {
            ResponseTestingVM = new VelResponseTestingVM(this, axis, scopeVM, subsystemInfo, axisDownloader, axisConfig);
            // The message is empty when velocity mode is supported, so it only carries text when
            // the mode is unsupported.
            ControlModeNotSupportedMessage = controlModeMgr.IsVelocityModeSupported ? "" : LAN.VEL_MODE_NOT_SUPPORTED;
            IsCurrentControlModeSupported = controlModeMgr.IsVelocityModeSupported;

            tuningUI.TorquePid.PropertyChanged += (s, e) =>
            {
                // The message is recomputed from scratch on each relevant change, and null clears
                // it. When both conditions hold, the error text wins because it is assigned last.
                string message = null;
                switch (e.PropertyName)
                {
                    case nameof(Pid.IsDiff):
                    case nameof(TuningVM.HasInputErrors):
                        if (tuningUI.TorquePid.IsDiff)
                            message = LAN.TOR_PID_IS_DIFF;
                        if (tuningUI.TorquePid.HasInputErrors)
                            message = LAN.TOR_PID_IS_ERROR;

                        OtherPidDiffOrErrorMessage = message;
                        break;
                }
            };
        }

        /// <summary>
        /// Pid reads the axis model's velocity PID, while the base constructor received the
        /// TuningUI one.
        /// </summary>
        protected override Pid Pid => Axis.VelocityPid;
        public override ControlMode CurveAndJogControlMode => ControlMode.MC_CTRLMODE_VELOCITY;
        public override ControlMode StepControlMode => ControlMode.MC_CTRLMODE_HOLD_VELOCITY;

        private static List<MC_LogVariable> _stepVisibleVariables = new List<MC_LogVariable>()
        {
            MC_LogVariable.MC_LOGVAR_VEL,
            MC_LogVariable.MC_LOGVAR_POS,
            MC_LogVariable.MC_LOGVAR_TORQUE

        };
        protected override List<MC_LogVariable> StepVisibleVariables => _stepVisibleVariables;

        private static List<MC_LogVariable> _curveAndJogVisibleVariables = new List<MC_LogVariable>()
        {
            MC_LogVariable.MC_LOGVAR_VEL_REF,
            MC_LogVariable.MC_LOGVAR_FOLLOW_ERR,
            MC_LogVariable.MC_LOGVAR_TORQUE
        };
        protected override List<MC_LogVariable> CurveAndJogVisibleVariables => _curveAndJogVisibleVariables;
        public override void ResetAllPidParams()
        {
            // Resets the values held by PidUI to the defaults returned by
            // AxisExtensions.GetDefaultVelPid.
            PidUI.ResetConfigValuesToDefault(AxisExtensions.GetDefaultVelPid());
        }
    }
}
