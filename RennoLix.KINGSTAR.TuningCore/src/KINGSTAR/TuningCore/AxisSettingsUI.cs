/*
 * Presents the per-axis options of the subsystem config as one settings node. The constructor
 * takes each Setting from the config and then hands them to the UiNode base. The node's IsDiff,
 * HasInputErrors and DiffChildren then follow those settings, and their ConfigChanged events are
 * passed up through this node. All properties are get-only, so the watched set is fixed when the
 * object is built.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisSettingsUI : UiNode
    {
        public AxisSettingsUI(IUiNode parent, ISubsystemConfig config) : base(parent)
        {
            Access = config.Access;
            SynchronizedControlMode = config.SynchronizedControlMode;
            AxisInput = config.AxisInput;
            AxisOutput = config.AxisOutput;
            SecondEncoder = config.SecondEncoder;
            ProfilePosition = config.ProfilePosition;
            TouchProbe = config.TouchProbe;
            ActualVelocity = config.ActualVelocity;
            ActualTorque = config.ActualTorque;
            ActualCurrent = config.ActualCurrent;
            FollowingError = config.FollowingError;
            TorqueOffset = config.TorqueOffset;
            SaveAndRestorePositionOffset = config.SaveAndRestorePositionOffset;
            PositionOffsetFilePath = config.PositionOffsetFilePath;

            // This must come after the assignments, because WatchChildren reads each setting's
            // current state and subscribes to it at once.
            WatchChildren(
                Access,
                SynchronizedControlMode,
                AxisInput,
                AxisOutput,
                SecondEncoder,
                TouchProbe,
                ActualVelocity,
                ActualTorque,
                ActualCurrent,
                FollowingError,
                TorqueOffset,
                SaveAndRestorePositionOffset,
                PositionOffsetFilePath);
        }

        public Setting<AccessModeWrapper> Access { get; }

        public Setting<bool> SynchronizedControlMode { get; }

        public Setting<bool> AxisInput { get; }

        public Setting<bool> AxisOutput { get; }

        public Setting<bool> SecondEncoder { get; }

        public Setting<bool> ProfilePosition { get; }

        public Setting<bool> TouchProbe { get; }

        public Setting<bool> ActualVelocity { get; }

        public Setting<bool> ActualTorque { get; }

        public Setting<bool> ActualCurrent { get; }

        public Setting<bool> FollowingError { get; }

        public Setting<bool> TorqueOffset { get; }

        public Setting<bool> SaveAndRestorePositionOffset { get; }

        public Setting<string> PositionOffsetFilePath { get; }
    }
}
