/*
 * Message types with no behaviour of their own, each named for a UI or connection event; most
 * carry nothing, some carry the sender object, and the two batch types mark the start or end of a
 * run of changes.
 */
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleConfigAliasChanged
    {
        public ModuleConfigAliasChanged()
        {
        }
    }

    public class BatchModuleConfigAliasChange
    {
        /// <summary>
        /// Start and End are always opposite: new BatchModuleConfigAliasChange(true) marks the
        /// beginning of a batch and false marks its end.
        /// </summary>
        public BatchModuleConfigAliasChange(bool isStart)
        {
            Start = isStart;
            End = !isStart;
        }
        public bool Start { get; }
        public bool End { get; }
    }

    public class ModuleConfigIndexChanged
    {
        /// <summary>
        /// Sender is the module config whose index changed and is stored as given, including null.
        /// </summary>
        public ModuleConfigIndexChanged(IModuleConfig sender)
        {
            Sender = sender;
        }

        public IModuleConfig Sender { get; }
    }

    public class BatchModuleConfigIndexChange
    {
        /// <summary>
        /// Same start/end pairing as the alias batch message: one flag is true exactly when the
        /// other is false.
        /// </summary>
        public BatchModuleConfigIndexChange(bool isStart)
        {
            Start = isStart;
            End = !isStart;
        }
        public bool Start { get; }
        public bool End { get; }
    }

    /// <summary>
    /// To process items which has no direct setting on the module yet.
    /// </summary>
    public class ModuleNonSettingConfigChanged
    {
        public ModuleNonSettingConfigChanged()
        {
        }
    }

    public class CamIndexChanged
    {
        /// <summary>
        /// Sender is the cam profile whose index changed.
        /// </summary>
        public CamIndexChanged(CamProfile sender)
        {
            Sender = sender;
        }

        public CamProfile Sender { get; }
    }

    public class OnDisconnectingEtherCAT
    {
        public OnDisconnectingEtherCAT()
        {
        }
    }

    public class DisconnectingEtherCATEnded
    {
        public DisconnectingEtherCATEnded()
        {
        }
    }

    public class RequestForUpdatingMotionParameters
    {
        public RequestForUpdatingMotionParameters()
        {
        }
    }

    public class SelectedUiControlModeChanged
    {
        public SelectedUiControlModeChanged()
        {
        }
    }

    public class KsTuningClosingMessage
    {
        public KsTuningClosingMessage()
        {
        }
    }
}
