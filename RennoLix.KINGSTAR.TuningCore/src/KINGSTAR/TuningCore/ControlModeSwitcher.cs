/*
 * Brings an axis into a required drive control mode, asking the user before each change. The first
 * overload picks the target mode from three per-simple-mode choices and passes it to the second
 * overload. The second overload switches directly on an axis that is not running; on a running
 * axis it powers off, switches and powers back on. When either attempt fails, a retry toggles the
 * power state, switches, and restores the power state. Each step waits with a configured timeout
 * and refreshes the axis configuration.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore {
	public class ControlModeSwitcher : IControlModeSwitcher {
		public ControlModeSwitcher(
			IKMessageBoxService kMessageBoxService,
			IDisableAndSetControlModeDialogueService disableAndSetModeDialogueService,
			IProgressWindow progressWindow,
			ILicenseStore licenseStore) {

			_kMessageBoxService = kMessageBoxService;
			_disableAndSetModeDialogueService = disableAndSetModeDialogueService;
			_progressWindow = progressWindow;
			_licenseStore = licenseStore;
		}

		/// <summary>
		/// Compares the axis's ControlMode with the desired mode for the selected simple mode. For
		/// example, with Velocity selected and the axis already in desiredModeForVel, it returns
		/// true. Any simple mode outside the three cases throws.
		/// </summary>
		public static bool IsInDesiredControlMode(
			McControlMode desiredModeForPos,
			McControlMode desiredModeForVel,
			McControlMode desiredModeForTor,
			SimpleControlMode selectedSimpleControlMode,
			IAxisModel axis) {

			switch (selectedSimpleControlMode) {
				case SimpleControlMode.Position:
					if (axis.ControlMode == desiredModeForPos) return true;
					break;
				case SimpleControlMode.Velocity:
					if (axis.ControlMode == desiredModeForVel) return true;
					break;
				case SimpleControlMode.Torque:
					if (axis.ControlMode == desiredModeForTor) return true;
					break;
				default:
					throw new Exception();
			}

			return false;
		}

		/// <summary>
		/// Returns true at once, with no dialogue, when the axis already matches. Otherwise it maps
		/// the simple mode to a target exactly as IsInDesiredControlMode does.
		/// </summary>
		public async Task<bool> AskToSwitchControlModeIfNecessary(
			McControlMode desiredModeForPos,
			McControlMode desiredModeForVel,
			McControlMode desiredModeForTor,
			SimpleControlMode selectedSimpleControlMode,
			IAxisModel axis) {

			if (IsInDesiredControlMode(desiredModeForPos, desiredModeForVel, desiredModeForTor, selectedSimpleControlMode, axis)) return true;

			McControlMode targetMode;

			switch (selectedSimpleControlMode) {
				case SimpleControlMode.Position:
					targetMode = desiredModeForPos;
					break;
				case SimpleControlMode.Velocity:
					targetMode = desiredModeForVel;
					break;
				case SimpleControlMode.Torque:
					targetMode = desiredModeForTor;
					break;
				default:
					throw new Exception();
			}

			if (!await AskToSwitchControlModeIfNecessary(axis, targetMode))
				return false;

			return true;
		}

		/// <summary>
		/// Returns true without prompting when the axis already has the target mode. A running axis
		/// goes to the power-off path. Otherwise the user confirms with OK/Cancel, and Cancel
		/// returns false.
		/// </summary>
		public async Task<bool> AskToSwitchControlModeIfNecessary(IAxisModel axis, McControlMode targetMode) {
			if (axis.ControlMode == targetMode) return true;

			if (axis.IsRunning) {
				return await powerOffAndSetControlMode(axis, targetMode, _kMessageBoxService);
			}

			if (_kMessageBoxService.ShowDialogue(string.Format(LAN.CONTROL_MODE_SWITCHING, TranslationHelper.ToTranslation(targetMode)), System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel) return false;

			try {
				using (_progressWindow.Show(LAN.SWITCHING_CONTROL_MODE)) {
					// Passing true as the second argument aborts the command when the timeout
					// passes, which ends in the catch blocks below.
					await axis.SetControlMode(targetMode).WaitAsync(AppConfig.SwitchControlModeTimeoutInMillisecond, true);
					// The axis's ControlMode is read from the drive's configuration, so the next
					// check sees the switched mode.
					axis.UpdateConfiguration();
				}
				return true;
			}
			catch (KsException ex) {
				// A license error reports the maximum motion axis count and returns false with no
				// retry. Any other KsException is shown to the user, and any other exception is
				// only logged. Both of these then fall through to the retry.
				if (ex.Error == KsError.errNoLicense) {
					_kMessageBoxService.ShowDialogue(string.Format(LAN.ALL_AXIS_LICENSE_USED, _licenseStore.CurrentLicenses.MaxMotionAxisCount));
					return false;
				}
				else {
					_kMessageBoxService.ShowDialogue(ex.Error.ToTranslation());
				}
			}
			catch (Exception ex) {
				_logger.Info(ex.ToString());
			}

			// 走到这说明调整控制模式失败，需要下电后再调整，或者重试
			return await powerSwitchAndSetControlMode(axis, targetMode, _kMessageBoxService);
		}

		/// <summary>
		/// The user confirms in a disable-and-switch dialogue, and declining returns false. The
		/// positive and negative power flags are captured before powering off, and both Power calls
		/// reuse them. Any exception is logged and handed to the retry, which reads PowerOn again
		/// and so sees whatever power state the failed attempt left.
		/// </summary>
		private async Task<bool> powerOffAndSetControlMode(IAxisModel axis, McControlMode targetMode, IKMessageBoxService kMessageBoxService) {
			if (!_disableAndSetModeDialogueService.ShowDialogue(string.Format(LAN.CONTROL_MODE_SWITCHING, TranslationHelper.ToTranslation(targetMode)))) return false;

			try {
				bool isOriginalPowerOnPositive = axis.PowerOnPositive;
				bool isOriginalPowerOnNegative = axis.PowerOnNegative;

				await axis.Power(false, isOriginalPowerOnPositive, isOriginalPowerOnNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);

				using (_progressWindow.Show(LAN.SWITCHING_CONTROL_MODE)) {
					await axis.SetControlMode(targetMode).WaitAsync(AppConfig.SwitchControlModeTimeoutInMillisecond, true);
					axis.UpdateConfiguration();
				}

				await axis.Power(true, isOriginalPowerOnPositive, isOriginalPowerOnNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);
				return true;
			}
			catch (Exception ex) {
				_logger.Info(ex.ToString());
			}

			// 走到这说明调整控制模式失败，需要下电后再调整，或者重试
			return await powerSwitchAndSetControlMode(axis, targetMode, kMessageBoxService);

		}

		/// <summary>
		/// The prompt and the steps follow the current power state. For example, with the axis off
		/// it powers on, switches mode, then powers off again. With the axis on, it does the
		/// reverse.
		/// </summary>
		private async Task<bool> powerSwitchAndSetControlMode(IAxisModel axis, McControlMode targetMode, IKMessageBoxService kMessageBoxService) {
			var prompt = string.Format(LAN.SET_MODE_FAILED_AND_TRY_AGAIN, targetMode.ToTranslation(), axis.PowerOn ? LAN.ENABLE_LOWER : LAN.DISABLE_LOWER, axis.PowerOn ? LAN.DISABLE_LOWER : LAN.ENABLE_LOWER);
			if (kMessageBoxService.ShowDialogue(prompt, System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel) return false;

			bool isOriginalOn = axis.PowerOn;
			bool isOriginalPowerOnPositive = axis.PowerOnPositive;
			bool isOriginalPowerOnNegative = axis.PowerOnNegative;

			try {
				await axis.Power(!isOriginalOn, isOriginalPowerOnPositive, isOriginalPowerOnNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);

				using (_progressWindow.Show(LAN.SWITCHING_CONTROL_MODE)) {
					await axis.SetControlMode(targetMode).WaitAsync(AppConfig.SwitchControlModeTimeoutInMillisecond, true);
					axis.UpdateConfiguration();
				}

				await axis.Power(isOriginalOn, isOriginalPowerOnPositive, isOriginalPowerOnNegative).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond, true);
			}
			catch (KsException ex) {
				_kMessageBoxService.ShowDialogue(LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
				_logger.Error(ex.ToString());
				return false;
			}
			catch (Exception ex) {
				_logger.Error(ex.ToString());
				return false;
			}

			return true;
		}

		private readonly IKMessageBoxService _kMessageBoxService;
		private readonly IDisableAndSetControlModeDialogueService _disableAndSetModeDialogueService;
		private readonly IProgressWindow _progressWindow;
		private readonly ILicenseStore _licenseStore;
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
