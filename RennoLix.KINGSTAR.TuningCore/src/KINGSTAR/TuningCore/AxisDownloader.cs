/*
 * Writes one axis's edited configuration into the live axis model and collects failures as text in
 * a DownloadReport instead of throwing. DownloadSettings chooses the path from the configured axis
 * mode. Manual mode switches the control mode and writes only the alias. Otherwise it switches to
 * a motion mode if needed, then writes only the alias for a prohibited axis, or runs the full
 * write when no error has occurred so far. The full write powers the axis off, pauses subsystem
 * auto-update, writes every setting, and then restores power and auto-update; the main window
 * ignores input while this happens.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisDownloader : IAxisDownloader
    {
        readonly IAxisModel _axis;
        readonly IAxisConfig _config;
        readonly IDiffState _axisModificationState;
        readonly IModules _modules;
        readonly IDownloadReportViewService _downloadReportViewService;
        readonly IWindow _iMainWindow;
        private readonly ISubsystemModel _subsystem;
        private readonly IConfigToolSettings _configToolSettings;
        private readonly ISubsystemConfig _subsystemConfig;
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        readonly static ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public AxisDownloader(
            IAxisConfig axisConfig,
            IAxisModel axis,
            IDiffState axisModificationState,
            IModules modules,
            IDownloadReportViewService downloadReportViewService,
            IWindow iMainWindow,
            ISubsystemModel subsystem,
            IConfigToolSettings configToolSettings,
            ISubsystemConfig subsystemConfig)
        {
            _config = axisConfig;
            _axis = axis;
            _axisModificationState = axisModificationState;
            _modules = modules;
            _downloadReportViewService = downloadReportViewService;
            _iMainWindow = iMainWindow;
            _subsystem = subsystem;
            _configToolSettings = configToolSettings;
            _subsystemConfig = subsystemConfig;
        }

        /// <summary>
        /// Read straight through from the shared diff state, so it never holds a value of its own.
        /// </summary>
        public bool IsDiff => _axisModificationState.IsDiff;

        /// <summary>
        /// Returns true only when the report ends empty. For example, if the axis is in manual
        /// mode, the config asks for motion mode and no motion mode is available, the report gets
        /// one error. The full write is skipped, the popup shows that single message, and the
        /// method returns false.
        /// </summary>
        public async Task<bool> DownloadSettings(DialogueOption option)
        {
            _logger.Info($"{nameof(DownloadSettings)} for axis {_axis.Index} start");

            var report = new DownloadReport();
            // In manual mode the alias is the only value written; no motion parameters reach the
            // axis.
            if (_config.AxisMode_ConfigValue == AxisMode.Manual)
            {
                string error = await SetControlMode(AxisMode.Manual);
                if (!string.IsNullOrEmpty(error))
                    report.Errors.Add(
                        string.Format(LAN.UNABLE_TO_SWITCH_TO_MANUAL_MODE, error)
                        );

                // The alias is written even when the mode switch failed.
                writeAlias(report);
            }
            else
            {
                // The mode is switched only when the axis currently sits in manual or not-set
                // mode; an axis already in a motion mode is left as it is.
                if (_axis.IsInManualOrNotSetMode)
                {
                    string error = await SetControlMode(AxisMode.Motion);
                    if (!string.IsNullOrEmpty(error))
                        report.Errors.Add(string.Format(LAN.UNABLE_TO_SWITCH_TO_MOTION_MODE_FOR_DOWNLOAD, error));
                }

                // A prohibited axis gets its alias written even if the switch to motion mode
                // failed.
                if (_config.Prohibited.ConfigValue)
                {
                    writeAlias(report);
                }
                else if (report.Errors.Count == 0)
                {
                    // Runs only when the mode switch produced no error; a failed switch leaves
                    // every motion parameter unwritten.
                    await powerOffAndWriteToAxis(report);
                }
            }

            //  設定値のデバイス書き込みまでうまく行っていて、トレーニングが失敗したダイアログが表示された場合は、「設定画面を閉じていい」過程になるから、メッセージボックスは出さない
            //  設定値のデバイス書き込みに失敗した場合は、だめ押し的に「設定画面を閉じてください」のメッセージを出す（過去の事例でも、通信エラーが出ていたらメッセージボックスも出ていた）
            if (report.Errors.Count > 0 && option == DialogueOption.PopupErrors)
            {
                // Shown only when errors exist and the caller asked for popups; callers passing
                // another option get just the boolean result.
                _downloadReportViewService.ShowDialogue(_config.CustomName.ConfigValue, report.Errors);
            }

            _logger.Info($"{nameof(DownloadSettings)} for axis {_axis.Index} end");
            return report.Errors.Count == 0;
        }

        /// <returns> error text about control mode </returns>
        private async Task<string> SetControlMode(AxisMode axisMode)
        {
            // axismode == 0 means manual mode, any error should shows.
            bool isTargetMode(McControlMode m) => axisMode == AxisMode.Motion ? AxisModeHelper.IsMotionMode(m) : AxisModeHelper.IsManualOrNotSet(m);

            // The axis is powered off through the control word before any mode check. This happens
            // for both target modes, including when no motion mode turns out to be available.
            await _axis.PowerOffByControlWordAsync();

            // if there is no available motion mode, it's impossible to switch to motion mode.
            if (axisMode == AxisMode.Motion && !_axis.AvailableControlModes.Any(isTargetMode))
                return LAN.NO_MOTION_MODE_AVAILABLE;

            // The first available mode that matches the target is used. For a manual target with
            // no manual or not-set mode available, First throws InvalidOperationException, and the
            // general catch returns its message. The wait is bounded by
            // AppConfig.SwitchControlModeTimeoutInMillisecond.
            try
            {
                // if we have multi available motion mode, we tried to use the first available motion mode, it may change in the future.
                await _axis.SetControlMode(_axis.AvailableControlModes.First(isTargetMode))
                     .WaitAsync(AppConfig.SwitchControlModeTimeoutInMillisecond, true);
            }
            catch (KsException ke)
            {
                _logger.Error(ke);
                // KsException errors are returned as translated text; any other exception returns
                // its raw message.
                return ke.Error.ToTranslation();
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return e.Message;
            }

            // An empty string means success; callers test it with IsNullOrEmpty.
            return "";
        }

        private async Task powerOffAndWriteToAxis(DownloadReport report)
        {
            // This throw sits before the try, so it is not added to the report and propagates out
            // of DownloadSettings to its caller.
            if (_axis.ControlMode == McControlMode.modeManual)
                throw new NotSupportedException("Mode manual is not supported");

            // The main window stops taking mouse input for the whole write; the finally block
            // turns it back on even when the write fails.
            _iMainWindow.IsHitTestVisible = false;
            try
            {
                // The overall power state and the state of each direction are captured before
                // power-off so that the same combination can be restored afterwards.
                var isPoweredOn = _axis.PowerOn;
                var isPositiveEnabled = _axis.PowerOnPositive;
                var isNegativeEnabled = _axis.PowerOnNegative;
                if (isPoweredOn)
                    await _axis.PowerAsync(false, false, false);

                await suspendSubsystemUpdateAndWriteToAxis(report);

                // Power is restored only if it was on before. If the write throws, control jumps
                // to a catch and this line is skipped, so the axis stays powered off.
                if (isPoweredOn)
                    await _axis.PowerAsync(isPoweredOn, isPositiveEnabled, isNegativeEnabled);
            }
            catch (KsException ke)
            {
                _logger.Error(ke.ToString());
                // Device errors are recorded with their original value; any other exception is
                // recorded by message. Both are logged.
                report.Errors.Add(ke.Error.ToTranslationWithOriginalValue());

            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                report.Errors.Add(e.Message);

            }
            finally
            {
                _iMainWindow.IsHitTestVisible = true;
            }
        }

        private async Task suspendSubsystemUpdateAndWriteToAxis(DownloadReport report)
        {
            // Subsystem auto-update is paused while writing and resumed in finally, even when
            // writeToAxis throws.
            _subsystem.AutoUpdate = false;
            try
            {
                await writeToAxis(report);
            }
            finally
            {
                _subsystem.AutoUpdate = true;
            }
        }

        private async Task writeToAxis(DownloadReport report)
        {
            // The alias goes first, so it is written even if a later setter throws.
            writeAlias(report);

            _axis.PosToVelRatio = _config.PosToVelRatio.ConfigValue;

            _axis.TorqueReverse = _config.TorqueReverse.ConfigValue ? McPolarity.mcNegative : McPolarity.mcPositive;

            _axis.Unit.Numerator = _config.Unit.Numerator.ConfigValue;
            _axis.Unit.Denominator = _config.Unit.Denominator.ConfigValue;
            _axis.Unit.Invert = _config.Unit.Invert.ConfigValue;

            _axis.UnitConversion = _config.UnitConversion.ConfigValue;

            _axis.SecondEncoder.Numerator = _config.SecondEncoder.Numerator.ConfigValue;
            _axis.SecondEncoder.Denominator = _config.SecondEncoder.Denominator.ConfigValue;
            _axis.SecondEncoder.Invert = _config.SecondEncoder.Invert.ConfigValue;

            // Resolution is never written. A differing value only adds an error, and the remaining
            // settings are still written.
            if (_axis.Resolution != _config.Resolution.ConfigValue)
            {
                report.Errors.Add(LAN.RESOLUTION_CHANGE_NOT_SUPPORTED);
            }

            _axis.ModuloValue = _config.ModuloValue.ConfigValue;
            _axis.EnableModulo = _config.EnableModulo.ConfigValue;

            _axis.EnablePositiveSoftLimit = _config.EnablePositiveSoftLimit.ConfigValue;
            _axis.EnableNegativeSoftLimit = _config.EnableNegativeSoftLimit.ConfigValue;
            _axis.PositiveSoftLimit = _config.PositiveSoftLimit.ConfigValue;
            _axis.NegativeSoftLimit = _config.NegativeSoftLimit.ConfigValue;

            // The limit and home switches are disabled and reconfigured here, before the other
            // settings. They are re-enabled only at the end, once everything else is in place.
            disableAndDownloadSwitchConifg(_axis.NegativeLimit, _config.NegativeLimit);
            disableAndDownloadSwitchConifg(_axis.PositiveLimit, _config.PositiveLimit);
            disableAndDownloadSwitchConifg(_axis.HomeSwitch, _config.HomeSwitch);

            // Homing mode and offset are sent only when they differ from the axis values, and each
            // call is awaited until the device finishes.
            if (_axis.SlaveHomingMode != _config.SlaveHomingMode.ConfigValue)
                await _axis.SetSlaveHomingMode(_config.SlaveHomingMode.ConfigValue).WaitAsync();
            if (_axis.SlaveHomeOffset != _config.SlaveHomeOffset.ConfigValue)
                await _axis.SetSlaveHomeOffset(_config.SlaveHomeOffset.ConfigValue).WaitAsync();

            _axis.MotionProfile.ProfileType = _config.MotionProfileType.ConfigValue.Value;
            _axis.MotionProfile.Acceleration = _config.MotionProfileAcceleration.ConfigValue;
            _axis.MotionProfile.Deceleration = _config.MotionProfileDeceleration.ConfigValue;
            _axis.MotionProfile.Jerk = _config.MotionProfileJerk.ConfigValue;
            _axis.MotionProfile.Jolt = _config.MotionProfileJolt.ConfigValue;
            _axis.MotionProfile.MaximumFollowingError = _config.MotionProfileMaximumFollowingError.ConfigValue;
            _axis.MotionProfile.MinimumFollowingError = _config.MotionProfileMinimumFollowingError.ConfigValue;
            _axis.MotionProfile.MaximumVelocity = _config.MotionProfileMaximumVelocity.ConfigValue;

            _axis.FeedbackDelay = _config.FeedbackDelay.ConfigValue;

            // Maximum and minimum output come from their own settings, not from the PID config.
            _axis.VelocityPid = toPid(_config.VelocityPid, _config.VelocityPidMaximumOutput.ConfigValue, _config.VelocityPidMinimumOutput.ConfigValue);
            _axis.TorquePid = toPid(_config.TorquePid, _config.TorquePidMaximumOutput.ConfigValue, _config.TorquePidMinimumOutput.ConfigValue);

            // Each switch is enabled separately, so a failure on one is reported and the others
            // are still attempted.
            enableSwitchIfRequested(_axis.NegativeLimit, _config.NegativeLimit.Enabled.ConfigValue, LAN.ENABLE_MIN_SWITCH_FAILED, report);
            enableSwitchIfRequested(_axis.PositiveLimit, _config.PositiveLimit.Enabled.ConfigValue, LAN.ENABLE_MAX_SWITCH_FAILED, report);
            enableSwitchIfRequested(_axis.HomeSwitch, _config.HomeSwitch.Enabled.ConfigValue, LAN.ENABLE_HOM_SWITCH_FAILED, report);
            // 位置オフセット
            if (_subsystemConfig.IsPositionOffsetEnabled && _subsystemConfig.IsLoadingOffsetsToAxisEnabled)
            {
                // The saved offset is restored only when the subsystem has position offsets and
                // offset loading enabled and this axis config asks for save and restore.
                if (_config.SaveAndRestoreActualPositionOffset.ConfigValue)
                {
                    _axis.SetPositionOffset(_config.ActualPositionOffsetForRestore.ConfigValue, true);
                }
            }
        }

        /// <summary>
        /// Reads the tool's cached alias-support flag and the subsystem alias flag for this axis.
        /// </summary>
        public void writeAlias(DownloadReport report)
        {
            WriteAlias(report, _configToolSettings.IsAliasSupportEnabledProcessCache, _subsystem.Alias, _axis, _config);
        }

        /// <summary>
        /// Decision table: if the tool supports aliases and the subsystem alias is off, the alias
        /// is written. If the subsystem alias is on, nothing is written, and an error is added only
        /// when the module alias differs from the config. If the tool lacks support and the
        /// subsystem alias is off, nothing happens and no error is recorded. It is static so that
        /// other module kinds can reuse it.
        /// </summary>
        public static void WriteAlias(DownloadReport report, bool isAliasSupportedInTool, bool isSubsystemAliasEnabled, IModuleModel module, IModuleConfig moduleConfig)
        {
            if (isAliasSupportedInTool && !isSubsystemAliasEnabled)
            {
                module.Alias = moduleConfig.Alias.ConfigValue;
            }
            else // !isAliasSupportedInTool || isSubsystemAliasEnabled
            {
                // Cannot change in this case, report error
                if (isSubsystemAliasEnabled && !module.Alias.Equals(moduleConfig.Alias.ConfigValue))
                    report.Errors.Add(LAN.CANNOT_CHANGE_ALIAS_WHEN_ENABLED);
            }
        }

        /// <summary>
        /// The target is disabled before its module, offset and invert change; enabling happens
        /// later in enableSwitchIfRequested.
        /// </summary>
        void disableAndDownloadSwitchConifg(Switch target, SwitchConfig config)
        {
            var data = toSwitch(config);
            target.Enable = false;
            target.Module = data.Module;
            target.Offset = data.Offset;
            target.Invert = data.Invert;
        }

        /// <summary>
        /// Does nothing when the config leaves the switch disabled. A device error is reported with
        /// its own translation; any other failure is replaced by the caller's message.
        /// </summary>
        void enableSwitchIfRequested(Switch sensor, bool enable, string enableFailedMsg, DownloadReport report)
        {
            if (!enable)
                return;

            try
            {
                sensor.Enable = true;
            }
            catch (KsException e)
            {
                _logger.Error(e.ToString());
                report.Errors.Add(e.Error.ToTranslationWithOriginalValue());
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                report.Errors.Add(enableFailedMsg);
            }
        }

        /// <summary>
        /// Copies every gain and flag from the PID config into a new settings object; the axis
        /// receives the whole object in one assignment.
        /// </summary>
        McPidSettings toPid(PidConfig pid, double maxOutput, double minOutput)
        {
            return new McPidSettings()
            {
                KP = pid.KP.ConfigValue,
                KD = pid.KD.ConfigValue,
                KAA = pid.KAA.ConfigValue,
                KAD = pid.KAD.ConfigValue,
                KV = pid.KV.ConfigValue,
                KI = pid.KI.ConfigValue,
                KDUseSecondEncoder = pid.KDUseSecondEncoder.ConfigValue,
                KIStoppedOnly = pid.KIStoppedOnly.ConfigValue,
                ReducedGainsDelay = pid.ReducedGainsDelay.ConfigValue,
                RgFactor = pid.RgFactor.ConfigValue,
                KILimitPercent = pid.KILimitPercent.ConfigValue,
                KJ = pid.KJ.ConfigValue,
                MaximumOutput = maxOutput,
                MinimumOutput = minOutput,
            };
        }

        /// <summary>
        /// Builds a disabled switch from the config. The module is left null when the config has no
        /// module setting.
        /// </summary>
        Switch toSwitch(SwitchConfig config)
        {
            var switchValue = new Switch();
            switchValue.Enable = false;
            switchValue.Offset = config.BitOffset.ConfigValue;
            switchValue.Invert = config.Invert.ConfigValue;

            if (config.IsModuleSettingExist.ConfigValue)
            {
                // The cast gives both branches of the conditional the same type, so axes and IO
                // modules are searched the same way.
                var modules = config.ModuleType.ConfigValue.Value == ModuleType.Axis ? (_modules.Axes as IEnumerable<IModuleCamp>) : _modules.IoModules;
                // The module is null when no module has the configured index. SingleOrDefault
                // throws if more than one has it.
                switchValue.Module = modules.SingleOrDefault(m => m.Index == config.Index.ConfigValue)?.Module;
            }
            else
            {
                switchValue.Module = null;
            }

            return switchValue;
        }

        /// <summary>
        /// return true if we can continue writing
        /// </summary>
        /// <param name="isAutoDownloadEnabled"></param>
        /// <returns></returns>
        public static bool AskForDownload(ref bool? isAutoDownloadEnabled, IAskForDownloadForActionService askForDownloadForActionService)
        {
            // always do writing at once
            if (isAutoDownloadEnabled == true)
                return true;

            // ask user for everytimely writing
            var (ok, IsAlways) = askForDownloadForActionService.ShowDialogue(isAutoDownloadEnabled == null);

            // if return ok, we can write, otherwise skip the writing
            if (ok)
            {
                // if user clicked always - override or clicked alwasy -no
                // remember his/her choice (can't base on config builder window)
                isAutoDownloadEnabled = IsAlways;
                // The flag has three states. True returns at once without asking. Null and false
                // both show the dialogue, which is told whether the flag is null. On OK the flag
                // becomes the dialogue's "always" choice; for example, null followed by OK without
                // "always" stores false.
                return true;
            }
            else
            {
                // remember to never write because the use can't change
                // the config from inside the window
                isAutoDownloadEnabled = false;
                // The stored false does not stop the dialogue; only true skips it, so the next
                // call asks again.
                return false;
            }
        }

    }
}
