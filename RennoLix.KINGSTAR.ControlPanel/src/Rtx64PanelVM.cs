/*
 * View model for the RTX64 panel. It exposes the starter, stopper and state objects for binding,
 * checks once at construction whether RTX64 is configured and booted for real time, and builds a
 * warning text from that. SwitchRealTimeSystemState toggles the real-time system through the
 * shared switching counter.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Utility;
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class Rtx64PanelVM : PropertyChangedBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IRtConfigSubsystem _configSubsystem;

        public IRtx64Starter Rtx64Starter { get; }
        public IRtx64Stopper Rtx64Stopper { get; }
        public IRtx64State Rtx64State { get; }
        
        public bool IsRtxNotConfigured { get; }
        public bool IsWarning { get; }
        public string Rtx64WarningMessage { get; }

        /// <summary>
        /// True only while no switch is running and there is no warning. IsWarning never changes
        /// after construction, so the counter handler below is the only source of change
        /// notifications.
        /// </summary>
        public bool IsRtx64EnvironmentOKAndNotSwitching => !_switchingCounter.IsSwitching && !IsWarning;

        public bool IsRtx64EnvironmentOK => !IsWarning;

        public Rtx64PanelVM(IRtConfigSubsystem configSubsystem, IRtx64Starter rtx64Starter, IRtx64Stopper rtx64Stopper, IRtx64State rtx64State, ISwitchingCounter switchingCounter)
        {
            _configSubsystem = configSubsystem;
            Rtx64Starter = rtx64Starter;
            Rtx64Stopper = rtx64Stopper;
            Rtx64State = rtx64State;
            _switchingCounter = switchingCounter;
            _switchingCounter.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_switchingCounter.IsSwitching)) RaisePropertyChanged(nameof(IsRtx64EnvironmentOKAndNotSwitching));
            };

            IsRtxNotConfigured = !_configSubsystem.CheckIfConfigured();
            // Both checks run once. Example: when RTX64 is neither configured nor booted for it,
            // the text is BOOT_CONFIG_NEEDED, a newline, then NOT_USE_RTX_BOOT. When only the boot
            // check fails, it is NOT_USE_RTX_BOOT alone, since += on the initially null string
            // yields just the appended text.
            IsWarning = IsRtxNotConfigured || !Utility.IsRTX64BootConfiguration();

            if (IsRtxNotConfigured) Rtx64WarningMessage += KsLanguage.LAN.BOOT_CONFIG_NEEDED;
            if (!Utility.IsRTX64BootConfiguration())
            {
                if (!string.IsNullOrEmpty(Rtx64WarningMessage)) Rtx64WarningMessage += Environment.NewLine;
                Rtx64WarningMessage += KsLanguage.LAN.NOT_USE_RTX_BOOT;
            }
        }

        public async Task SwitchRealTimeSystemState(ExeCondition condition)
        {
            await _switchingCounter.Execute(condition, async () =>
            {
                // Started stops and Stopped starts, using ExeCondition.Always so the inner call
                // runs inside this Execute. In Starting or Stopping nothing is done, and the
                // result is true either way. With SkipIfSwitching, the whole toggle is skipped
                // while another switch is in progress.
                if (Rtx64State.RealTimeSystemState == ToggleState.Started) await Rtx64Stopper.StopRealTimeSystem(ExeCondition.Always);
                else if (Rtx64State.RealTimeSystemState == ToggleState.Stopped) await Rtx64Starter.StartRealTimeSystem(ExeCondition.Always);
                return true;
            });
        }
    }
}
