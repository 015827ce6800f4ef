/*
 * Observable subsystem configuration held as typed Setting values: connection and cycle options,
 * recovery and redundancy flags, the access mode, axis data options, requested axis and IO counts,
 * simulation permission, alias, and position offsets. Values can be updated from the subsystem,
 * fully or only the actual values, or reset to defaults, and ConfigChanged reports setting
 * changes.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemConfig : INotifyPropertyChanged
    {
        Setting<int> ConnectionTimeoutSecond { get; }
        Setting<double> Cycle { get; }
        Setting<bool> AutoRestart { get; }
        Setting<bool> AutoRepair { get; }
        Setting<bool> AutoConfig { get; }
        Setting<bool> Dc { get; }
        Setting<bool> DcMasterShift { get; }
        Setting<bool> DcCheck { get; }
        Setting<bool> HotConnect { get; }
        Setting<bool> Redundancy { get; }


        /// <summary>
        /// Access holds its value wrapped in an AccessModeWrapper.
        /// </summary>
        Setting<AccessModeWrapper> Access { get; }
        Setting<bool> SynchronizedControlMode { get; }

        /// <summary>
        /// Each axis data option is its own bool setting.
        /// </summary>
        Setting<bool> AxisInput { get; }
        Setting<bool> AxisOutput { get; }
        Setting<bool> SecondEncoder { get; }
        Setting<bool> ProfilePosition { get; }
        Setting<bool> TouchProbe { get; }
        Setting<bool> ActualVelocity { get; }
        Setting<bool> ActualTorque { get; }
        Setting<bool> ActualCurrent { get; }
        Setting<bool> FollowingError { get; }
        Setting<bool> TorqueOffset { get; }
        Setting<bool> ServerLog { get; }

        /// <summary>
        /// Requested counts of axes and IoModules.
        /// </summary>
        Setting<int> RequestedAxisCount { get; }
        Setting<int> RequestedIoCount { get; }

        Setting<bool> IsAllowedToCreateSimulatedDevices { get; }

        Setting<bool> Alias { get; }

        /// <summary>
        /// Position offsets appear as a save-and-restore flag and a file path setting, and
        /// IsPositionOffsetEnabled is get-only beside them.
        /// </summary>
        Setting<bool> SaveAndRestorePositionOffset { get; }
        Setting<string> PositionOffsetFilePath { get; }

        void UpdateValuesBySubsystem(bool updateActualValueOnly);
        void SetToDefaultValues();
        event SettingConfigChangedEventHandler ConfigChanged;

        /// <summary>
        /// IsLoadingConfig and IsLoadingOffsetsToAxisEnabled are the only settable properties here;
        /// every Setting is exposed get-only.
        /// </summary>
        bool IsLoadingConfig { get; set; }

        bool IsPositionOffsetEnabled { get; }

        bool IsLoadingOffsetsToAxisEnabled { get; set; }
    }
}
