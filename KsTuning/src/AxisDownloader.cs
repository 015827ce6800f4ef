/*
 * Copies an axis configuration into the live axis model and reports what failed. DownlaodSettings
 * refuses an alarming axis. Otherwise it powers the axis off, writes every setting while holding
 * SubsystemModel.ConfigurationLock, and then restores the power state seen before. Errors from the
 * write and from enabling sensors are gathered in one DownloadReport and can be shown in a modal
 * dialog. toSensor and toPid build new objects from the config values. Sensors start disabled and
 * are enabled only after all other values are in place. The static AskForDownload decides, by
 * dialog or by a remembered choice, whether a download should go ahead.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Class;
using log4net;
using System.Windows;
namespace KsTuning
{
    public class AxisDownloader : IAxisDownloader
    {
        private IAxisModel _axis;
        private IAxisConfig _config;
        private IModificationState _axisModificationState;
        private ISlaves _slaves;
        /// <summary>
        /// Shared by every instance, and named after this class.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AxisDownloader(IAxisConfig axisConfig, IAxisModel axis, IModificationState axisModificationState, ISlaves slaves)
        {
            _config = axisConfig;
            _axis = axis;
            _axisModificationState = axisModificationState;
            _slaves = slaves;
        }

        /// <summary>
        /// Passes through the modification state given to the constructor; this class never changes
        /// it.
        /// </summary>
        public bool IsDiff
        {
            get
            {
                return _axisModificationState.IsDiff;
            }
        }

        /// <summary>
        /// An alarming axis is neither powered off nor written; the report then holds just that one
        /// message. The dialog appears only when the option is EnableAndShow and at least one error
        /// was collected; otherwise the caller receives the report without any UI.
        /// </summary>
        public async Task<DownloadReport> DownlaodSettings(DownloadOption option)
        {
            _logger.Info($"{nameof(DownlaodSettings)} start");
            var report = new DownloadReport();

            if (_axis.IsAlarming) {
                report.Errors.Add(KsLanguage.LAN.CANNOT_SEND_TO_ALARM_AXIS);
            } else {
                await powerOffAndWriteToAxis(report);
            }

            if (report.Errors.Count > 0 && option == DownloadOption.EnableAndShow) {
                var reportView = new DownloadReportView(_config.CustomName.ConfigValue);
                foreach (var item in report.Errors) {
                    reportView.Errors.Add(item);
                }
                Locator.MainWindow.OwnWindow(reportView);
                // ShowDialog is modal, so the method does not finish and return the report until
                // the user closes the dialog.
                reportView.ShowDialog();
            }
            _logger.Info($"{nameof(DownlaodSettings)} end");
            return report;
        }

        private async Task powerOffAndWriteToAxis(DownloadReport report)
        {
            // Turning off hit testing stops mouse input to the main window while the power cycle
            // awaits. The finally block turns it back on even when something throws.
            Locator.MainWindow.IsHitTestVisible = false;
            try {
                // The three power flags are read before switching off, so the same combination can
                // be applied again afterwards.
                bool isPoweredOn = _axis.PowerOn;
                bool isPositiveEnabled = _axis.PowerOnPositive;
                bool isNegativeEnabled = _axis.PowerOnNegative;

                await _axis.PowerAsync(false, false, false);
                // SubsystemConfig.SetToDefaultValues takes this same lock, so subsystem defaults
                // and axis settings are never written at the same time. The awaits stay outside
                // the lock because an await is not allowed inside a lock block.
                lock (SubsystemModel.ConfigurationLock) {
                    writeToAxis(report);
                }

                // If writeToAxis throws, control jumps to the catch and this line is skipped. The
                // axis then stays powered off, and the exception message is the report entry.
                await _axis.PowerAsync(isPoweredOn, isPositiveEnabled, isNegativeEnabled);
            } catch (Exception e) {
                _logger.Error(e.ToString());
                report.Errors.Add(e.Message);
            } finally {
                Locator.MainWindow.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Order matters here. The limit and homing sensors are assigned, disabled, before the
        /// motion and PID values. They are enabled only in the final three calls, after everything
        /// else is set.
        /// </summary>
        private void writeToAxis(DownloadReport report)
        {
            _axis.Alias = _config.Alias.ConfigValue;
            _axis.PosToVelRatio = _config.PosToVelRatio.ConfigValue;
            _axis.TorqueReverse = _config.TorqueReverse.ConfigValue;

            _axis.Unit.Enable = _config.Unit.Enable.ConfigValue;
            _axis.Unit.Numerator = _config.Unit.Numerator.ConfigValue;
            _axis.Unit.Denominator = _config.Unit.Denominator.ConfigValue;
            _axis.Unit.Reverse = _config.Unit.Reverse.ConfigValue;

            _axis.InternalUnit.Enable = _config.InternalUnit.Enable.ConfigValue;
            _axis.InternalUnit.Numerator = _config.InternalUnit.Numerator.ConfigValue;
            _axis.InternalUnit.Denominator = _config.InternalUnit.Denominator.ConfigValue;
            _axis.InternalUnit.Reverse = _config.InternalUnit.Reverse.ConfigValue;

            _axis.EnablePositiveSoftLimit = _config.EnablePositiveSoftLimit.ConfigValue;
            _axis.EnableNegativeSoftLimit = _config.EnableNegativeSoftLimit.ConfigValue;
            _axis.PositiveSoftLimit = _config.PositiveSoftLimit.ConfigValue;
            _axis.NegativeSoftLimit = _config.NegativeSoftLimit.ConfigValue;

            // Each sensor is a new object built from its SensorConfig. Whatever sensor the axis
            // held before is replaced rather than changed.
            _axis.NegativeLimit = toSensor(_config.NegativeLimit, _axis);
            _axis.PositiveLimit = toSensor(_config.PositiveLimit, _axis);
            _axis.HomingSwitch = toSensor(_config.HomingSwitch, _axis);

            _axis.MotionProfile.HomingMaximumVelocity = _config.HomingMaximumVelocity.ConfigValue;
            _axis.MotionProfile.HomingMinimumVelocity = _config.HomingMinimumVelocity.ConfigValue;
            _axis.MotionProfile.HomingAcceleration = _config.HomingAcceleration.ConfigValue;
            _axis.MotionProfile.HomingDeceleration = _config.HomingDeceleration.ConfigValue;
            _axis.SlaveHomingMode = _config.SlaveHomingMode.ConfigValue;
            _axis.HomingMode = _config.HomingMode.ConfigValue.Value;
            _axis.HomingDirection = _config.HomingDirection.ConfigValue.Value;

            _axis.MotionProfile.Type = _config.MotionProfileType.ConfigValue.Value;
            _axis.MotionProfile.MaximumVelocity = _config.MaxVelocity.ConfigValue;
            _axis.MotionProfile.MinimumVelocity = _config.MinVelocity.ConfigValue;
            _axis.MotionProfile.Acceleration = _config.MaxAcceleration.ConfigValue;
            _axis.MotionProfile.Deceleration = _config.MaxDeceleration.ConfigValue;
            _axis.MotionProfile.Jerk = _config.MaxJerk.ConfigValue;
            _axis.MotionProfile.Jolt = _config.MaxJolt.ConfigValue;

            // toPid copies only the gains. The output limits, the position-lag limit and the
            // in-target range come from separate axis-level settings. The lag limit and in-target
            // range are shared by both PIDs.
            _axis.VelocityPid = toPid(_config.VelocityPid);
            _axis.TorquePid = toPid(_config.TorquePid);
            _axis.TorquePid.MaximumOutput = _config.MaxTorquePid.ConfigValue;
            _axis.VelocityPid.MaximumOutput = _config.MaxVelocityPid.ConfigValue;
            _axis.TorquePid.PositionLagErrorLimit = _config.MaxPositionLag.ConfigValue;
            _axis.VelocityPid.PositionLagErrorLimit = _config.MaxPositionLag.ConfigValue;
            _axis.TorquePid.InTargetErrorLimit = _config.IntargetRange.ConfigValue;
            _axis.VelocityPid.InTargetErrorLimit = _config.IntargetRange.ConfigValue;

            // Each sensor is tried on its own. One that fails to enable adds its own message and
            // does not stop the others from being enabled.
            enableSensorIfNecessary(_axis.NegativeLimit, _config.NegativeLimit, KsLanguage.LAN.ENABLE_MIN_SWITCH_FAILED, report);
            enableSensorIfNecessary(_axis.PositiveLimit, _config.PositiveLimit, KsLanguage.LAN.ENABLE_MAX_SWITCH_FAILED, report);
            enableSensorIfNecessary(_axis.HomingSwitch, _config.HomingSwitch, KsLanguage.LAN.ENABLE_HOM_SWITCH_FAILED, report);
        }

        private void enableSensorIfNecessary(ISensor sensor, SensorConfig config, string enableFailedMsg, DownloadReport report)
        {
            // A sensor whose config is not enabled keeps the Enable = false set in toSensor.
            if (!config.Enabled.ConfigValue) {
                return;
            }

            try {
                sensor.Enable = true;
            } catch (Exception e) {
                _logger.Error(e.ToString());
                report.Errors.Add(enableFailedMsg);
            }
        }

        /// <summary>
        /// Builds a new Pid by copying each gain and option straight from the matching config
        /// setting, with no conversion.
        /// </summary>
        private Pid toPid(PidConfig pid)
        {
            return new Pid(null) {
                ProportionalGain = pid.ProportionalGain.ConfigValue,
                DerivativeGain = pid.DerivativeGain.ConfigValue,
                AccelerationFeedforwardGain = pid.AccelerationFeedforwardGain.ConfigValue,
                DecelerationFeedforwardGain = pid.DecelerationFeedforwardGain.ConfigValue,
                VelocityFeedforwardGain = pid.VelocityFeedforwardGain.ConfigValue,
                IntegralGain = pid.IntegralGain.ConfigValue,
                DerivativeUseInternalPosition = pid.DerivativeUseInternalPosition.ConfigValue,
                IntegralGainReducedOnly = pid.IntegralGainReducedOnly.ConfigValue,
                ReducedGainDelay = pid.ReducedGainDelay.ConfigValue,
                ReducedGainFactor = pid.ReducedGainFactor.ConfigValue,
                IntegralErrorLimit = pid.IntegralErrorLimit.ConfigValue,
                FeedbackDelay = pid.FeedbackDelay.ConfigValue,
                JerkFeedforwardGain = pid.JerkFeedforwardGain.ConfigValue
            };
        }

        private ISensor toSensor(SensorConfig config, IOnlineAxisOwner axisOwner)
        {
            ISensor sensor;

            // Without a running KINGSTAR init, or under unit tests, a SensorImpl stands in for the
            // Sensor. A Sensor needs the axis's internal online axis.
            if (AppConfig.SkipInitKS || KDebugger.IsUnitTesting) {
                sensor = new SensorImpl();
            } else {
                sensor = new Sensor(axisOwner.InternalOnlineAxis);
            }

            // The sensor starts disabled whatever its config says; enableSensorIfNecessary turns
            // it on later.
            sensor.Enable = false;
            sensor.BitOffset = config.BitOffset.ConfigValue;
            sensor.Invert = config.Invert.ConfigValue;

            if (config.IsModuleSettingExist.ConfigValue) {
                // The module is found by Index, among the axes or among the GalvoDor devices,
                // depending on ModuleType. For example, ModuleType Axis with Index 2 takes the
                // Module of the axis whose Index is 2. No match gives null. More than one match
                // makes SingleOrDefault throw.
                var module = (config.ModuleType.ConfigValue.Value == ModuleType.Axis) ?
                    _slaves.Axes.SingleOrDefault(d => d.Index == config.Index.ConfigValue)?.Module :
                    _slaves.GalvoDor.SingleOrDefault(d => d.Index == config.Index.ConfigValue)?.Module;

                if (AppConfig.SkipInitKS || KDebugger.IsUnitTesting) {
                    sensor.Module = module; 
                } else {
                    sensor.Module = module?.InternalOnlineModule; // 必须要是原始对象
                }
            } else {
                sensor.Module = null;
            }

            return sensor;
        }


        /// <summary>
        /// 如果isAutoDownloadEnabled为true，则直接执行下载动作；否则弹窗出来，询问如何执行下载动作。
        /// </summary>
        /// <param name="isAutoDownloadEnabled"></param>
        /// <returns>是否还要继续下载</returns>
        public static bool AskForDownload(ref bool? isAutoDownloadEnabled)
        {
            if (isAutoDownloadEnabled == true) {
                return true;
            }

            var view = new AskForDownloadForAction();
            // A null choice (nothing decided yet) pre-ticks the auto-download box, while false
            // leaves it unticked.
            view.cbxAutoDownload.IsChecked = (isAutoDownloadEnabled == null) ? true : false;
            Locator.MainWindow.OwnWindow(view);
            bool? isYesBtnClicked = view.ShowDialog();

            // On Yes, the checkbox state is stored back through ref, so a true value skips the
            // dialog next time. On No, or on closing the dialog, the choice becomes false.
            if (isYesBtnClicked == true) {
                isAutoDownloadEnabled = view.IsAutoDownloadEnabled;
                return true;
            } else {
                isAutoDownloadEnabled = false;
                return false;
            }
        }
    }
}
