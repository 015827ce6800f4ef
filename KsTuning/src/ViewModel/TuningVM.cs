/*
 * Specialises TuningVM for the position and torque tabs. Each constructor passes the matching PID
 * editor to the base and creates the matching response-test view model. It also records whether
 * the controller supports that control mode. Each watches the other PID editors and turns their
 * IsDiff or HasInputErrors flags into OtherPidDiffOrErrorMessage. The position tab offers no PID
 * tuning: its step and curve members throw, and its reset and revert do nothing.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using log4net;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using KsLanguage;

namespace KsTuning.ViewModel
{
    using KScope;

    public class PosTuningVM : TuningVM
    {
        private TuningUI _tuningUI;

        #region constructor & override

        public PosTuningVM(TuningUI tuningUI,
            IAxisUiControlModeManager controlModeMgr, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader, IAxisConfig axisConfig, IAxisDownloadUploadVM axisDownloadUploadVM)
            : base(tuningUI.VelocityPid, axis, scopeVM, subsystemInfo, controlModeMgr, axisDownloader, axisDownloadUploadVM)
        {
            this.ResponseTestingVM = new PosResponseTestingVM(this, axis, scopeVM, subsystemInfo, axisDownloader, axisConfig);
            
            _tuningUI = tuningUI;
            // Both PID editors feed one handler that rebuilds the combined message.
            _tuningUI.TorquePid.PropertyChanged += PidUI_PropertyChanged;
            _tuningUI.VelocityPid.PropertyChanged += PidUI_PropertyChanged;

            this.ControlModeNotSupportedMessage = controlModeMgr.IsPositionModeSupported ? "" : LAN.POS_MODE_NOT_SUPPORTED;

            this.IsCurrentControlModeSupported = controlModeMgr.IsPositionModeSupported;
        }

        void PidUI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Errors win: the error checks run after the diff checks and overwrite message. For
            // example, velocity differing plus torque errors ends as TOR_PID_IS_ERROR. With no
            // flag set, message stays null and clears the text.
            string message = null;
            switch(e.PropertyName)
            {
                case nameof(PidUI.IsDiff):
                // nameof yields only the name, so this matches the PidUI property with the same
                // name.
                case nameof(TuningVM.HasInputErrors):
                    if (_tuningUI.VelocityPid.IsDiff && _tuningUI.TorquePid.IsDiff)
                        message = LAN.VEL_TOR_PID_IS_DIFF;
                    else if (_tuningUI.VelocityPid.IsDiff)
                        message = LAN.VEL_PID_IS_DIFF;
                    else if (_tuningUI.TorquePid.IsDiff)
                        message = LAN.TOR_PID_IS_DIFF;

                    if (_tuningUI.VelocityPid.HasInputErrors && _tuningUI.TorquePid.HasInputErrors)
                        message = LAN.VEL_TOR_PID_IS_ERROR;
                    else if (_tuningUI.VelocityPid.HasInputErrors)
                        message = LAN.VEL_PID_IS_ERROR;
                    else if (_tuningUI.TorquePid.HasInputErrors)
                        message = LAN.TOR_PID_IS_ERROR;

                    OtherPidDiffOrErrorMessage = message;
                    break;
            }
        }

        #endregion

        #region area name

        public override bool IsPidTuningActionsEnabled
        {
            get { return false; }
        }

        #endregion

        #region pid helpers

        protected override Pid Pid { get { return _pid; } } // can not tune pos pid

        private Pid _pid = new Pid(null, false);

        #endregion

        #region ControlModeSwitcher

        /// <summary>
        /// The position tab has no curve, jog or step tests; reading these throws
        /// NotSupportedException, so callers must not reach them for this tab.
        /// </summary>
        public override ControlMode CurveAndJogControlMode { get { throw new NotSupportedException(); } }

        public override ControlMode StepControlMode { get { throw new NotSupportedException(); } }

        #endregion

        #region log axis helpers

        protected override List<MC_LogVariable> StepVisibleVariables { get { throw new NotSupportedException(); } }

        protected override List<MC_LogVariable> CurveAndJogVisibleVariables { get { throw new NotSupportedException(); } }

        #endregion

        /// <summary>
        /// Nothing to revert; returns a task that completes almost at once.
        /// </summary>
        public override Task RevertInvalidInput_and_SetToModel()
        {
            return Task.Run(() => { });
        }

        public override void ResetAllPidParams() { }
    }

    public class TorTuningVM : TuningVM
    {
        #region constructor

        public TorTuningVM(TuningUI tuningUI,
            IAxisUiControlModeManager controlModeMgr, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo, IAxisDownloader axisDownloader, IAxisDownloadUploadVM axisDownloadUploadVM)
            : base(tuningUI.TorquePid, axis, scopeVM, subsystemInfo, controlModeMgr, axisDownloader, axisDownloadUploadVM)
        {
            this.ResponseTestingVM = new TorResponseTestingVM(this, axis, scopeVM, subsystemInfo, axisDownloader);

            this.ControlModeNotSupportedMessage = controlModeMgr.IsTorqueModeSupported ? "" : LAN.TOR_MODE_NOT_SUPPORTED;

            this.IsCurrentControlModeSupported = controlModeMgr.IsTorqueModeSupported;

            // The torque tab watches only the velocity editor; as above, an error message replaces
            // a diff message.
            tuningUI.VelocityPid.PropertyChanged += (s, e) =>
            {
                string message = null;
                switch (e.PropertyName)
                {
                    case nameof(PidUI.IsDiff):
                    case nameof(TuningVM.HasInputErrors):
                        if (tuningUI.VelocityPid.IsDiff)
                            message = LAN.VEL_PID_IS_DIFF;
                        if (tuningUI.VelocityPid.HasInputErrors)
                            message = LAN.VEL_PID_IS_ERROR;

                        OtherPidDiffOrErrorMessage = message;
                        break;
                }
            };
        }

        #endregion

        #region pid helpers

        protected override Pid Pid { get { return Axis.TorquePid; } }

        #endregion

        #region ControlModeSwitcher

        /// <summary>
        /// Curve and jog tests run in current mode, while step tests run in CST.
        /// </summary>
        public override ControlMode CurveAndJogControlMode { get { return ControlMode.MC_CM_CURRENT; } }

        public override ControlMode StepControlMode { get { return ControlMode.MC_CM_CST; } }

        #endregion

        #region log axis helpers

        /// <summary>
        /// Step plots torque command, torque feedback and target position; curve and jog add
        /// velocity command.
        /// </summary>
        private static readonly List<MC_LogVariable> _stepVisibleVariables = new List<MC_LogVariable>
        {
            MC_LogVariable.MC_LOG_TORQUE_COMMAND, MC_LogVariable.MC_LOG_TORQUE_FEEDBACK, MC_LogVariable.MC_LOG_TARGET_POSITION
        };

        private static readonly List<MC_LogVariable> _curveAndJogVisibleVariables = new List<MC_LogVariable>
        {
            MC_LogVariable.MC_LOG_VELOCITY_COMMAND, MC_LogVariable.MC_LOG_TORQUE_COMMAND, MC_LogVariable.MC_LOG_TORQUE_FEEDBACK,
            MC_LogVariable.MC_LOG_TARGET_POSITION
        };

        protected override List<MC_LogVariable> StepVisibleVariables { get { return _stepVisibleVariables; } }

        protected override List<MC_LogVariable> CurveAndJogVisibleVariables { get { return _curveAndJogVisibleVariables; } }

        #endregion

        #region ResetAllPidParams

        public override void ResetAllPidParams()
        {
            // Restores the editor values from the axis's default torque PID.
            PidUI.ResetConfigValuesToDefault(Axis.GetDefaultTorPid());
        }

        #endregion
    }
}
