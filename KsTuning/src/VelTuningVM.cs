/*
 * Velocity-loop specialization of the axis tuning view model: it supplies the velocity PID block,
 * runs step moves in direct velocity mode and curve and constant-speed moves in PID velocity mode,
 * and picks which logged variables each move shows. It also watches the torque loop's PID settings
 * and posts a message when they differ or have input errors.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Collections.Generic;
using static RennoLix.KINGSTAR.Base.KsLogVariable;

namespace KsTuning
{
	public class VelTuningVM : AxisTuningVM
	{
		private static readonly List<KsLogVariable> _stepVisibleVariables = new List<KsLogVariable> {
				logActualVelocity, logInterpolationVelocity, logFollowingError
			};

		private static readonly List<KsLogVariable> _curveAndJogVisibleVariables = new List<KsLogVariable> {
				logActualPosition, logInterpolationTorque, logFollowingError 
			};

		public VelTuningVM(TuningUI tuningUI, AxisTuningVmDependencies dependencies)
			: base(tuningUI.VelocityTuningUI, dependencies)
		{
			ResponseTestingVM = new VelResponseTestingVM(this, dependencies);
			// A supported mode gets an empty message rather than null.
			ControlModeNotSupportedMessage = dependencies.AxisUiControlModeMgr.IsVelocityModeSupported ?
				"" : LAN.VEL_MODE_NOT_SUPPORTED;
			IsCurrentControlModeSupported = dependencies.AxisUiControlModeMgr.IsVelocityModeSupported;

			var torPid = tuningUI.TorqueTuningUI.PidSettingsUI;
			torPid.PropertyChanged += (s, e) =>
			{
				string message = null;
				switch (e.PropertyName)
				{
					case nameof(PidSettingsUI.IsDiff):
					case nameof(PidSettingsUI.HasInputErrors):
						// Input errors win over a difference because the error check assigns last;
						// with neither, the message is cleared to null.
						if (torPid.IsDiff) message = LAN.TOR_PID_IS_DIFF;
						if (torPid.HasInputErrors) message = LAN.TOR_PID_IS_ERROR;
						OtherPidDiffOrErrorMessage = message;
						break;
				}
			};
		}

		protected override McPidSettings Pid => Axis.VelocityPid;
		/// <summary>
		/// Curve and constant-speed moves are run in PID velocity mode for this loop, and
		/// the position and torque command are logged.
		/// </summary>
		public override McControlMode CurveAndJogControlMode => McControlMode.modePidVel;
		public override McControlMode StepControlMode => McControlMode.modeDirectVel;
		protected override List<KsLogVariable> StepVisibleVariables => _stepVisibleVariables;
		protected override List<KsLogVariable> CurveAndJogVisibleVariables => _curveAndJogVisibleVariables;
		public override AutoTuneControlMode? AutoTuneControlMode => KsTuning.AutoTuneControlMode.Velocity;
		/// <summary>
		/// Default gains are computed from the axis units per revolution.
		/// </summary>
		public override void ResetAllPidParams() =>
			TuningUiForControlMode.ResetConfigValuesToDefault(McPidSettings.DefaultVelocityPid(Axis.GetUnitPerRevolution()));
	}
}
