using RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    /// <summary>
    /// The runtime's error codes that the tool treats apart from the others.
    /// </summary>
    public static class ErrorCode
    {
        /// <summary>
        /// No runtime answers, so no device can be read: the EtherCAT subsystem has to be started.
        /// </summary>
        public const KsError Slave_DeviceNotAvailable = KsError.errSubsystemNotRunning;
    }
}
