/*
 * Native enums whose numeric values must match the native side.
 */
namespace RennoLix.RTX64.RTFW
{
    internal enum RTFW_START_MODE
    {
        RTSM_MANUAL,
        RTSM_AUTOMATIC,
        /// <summary>
        /// Implicitly 2, the count of the modes before it.
        /// </summary>
        RTSM_MAX
    }

    internal enum RTFW_RESTART_TYPE
    {
        /// <summary>
        /// Explicit values that are not consecutive; cast only these exact numbers.
        /// </summary>
        RTRT_NONE = 0,
        RTRT_TCPIP = 0x00000005,
        RTRT_NETWORK = 0x00000007,
        RTRT_SUBSYSTEM = 0x0000000A,
        RTRT_MACHINE = 0x00000014,
    }

    internal enum RTFW_MSPACE_ALLOCATION_TIME
    {
        RTMAT_USE_GLOBAL = 0,
        RTMAT_PROCESS_STARTUP,
        RTMAT_FIRST_REQUEST
    }

    internal enum RTFW_RDT_STATE
    {
        RT_RDT_ENABLE,
        RT_RDT_DISABLED,
        RT_RDT_NOT_AVAILABLE
    }

    internal enum RTFW_RDT_FEATURE_MODE
    {
        RTRFM_FLAT,
        RTRFM_PRIORITY,
        RTRFM_NOT_AVAILABLE
    }

    internal enum RTFW_COMPONENT_STATUS
    {
        /// <summary>
        /// Numbered 0 to 7, so ERROR is 7.
        /// </summary>
        RTFW_COMPONENT_STATUS_UNKNOWN = 0,
        RTFW_COMPONENT_STATUS_STOPPED,
        RTFW_COMPONENT_STATUS_STARTED,
        RTFW_COMPONENT_STATUS_STOPPING,
        RTFW_COMPONENT_STATUS_STARTING,
        RTFW_COMPONENT_STATUS_TRANSITIONING,
        RTFW_COMPONENT_STATUS_NOT_CONFIGURED,
        RTFW_COMPONENT_STATUS_ERROR,
    }

    internal enum RTFW_INTERFACE_TYPE
    {
        RTIT_UNKNOWN,
        RTIT_NAL,
        RTIT_NETWORK,
        /// <summary>
        /// Implicitly 3, which equals NAL (1) | NETWORK (2), though the enum has no [Flags].
        /// </summary>
        RTIT_NAL_AND_NETWORK,
        RTIT_MAX
    }

    internal enum RTFW_EXCEPTION_HANDLING
    {
        RTEH_SEH_TERMINATE_PROCESS,
        RTEH_SEH_FREEZE_PROCESS,
        RTEH_NO_SEH_FREEZE_PROCESS,
        RTEH_NO_SEH_TERMINATE_PROCESS,
        RTEH_NO_SEH_HALT_SYSTEM,
        /// <summary>
        /// Implicitly 5, the count of handling modes before it.
        /// </summary>
        RTEH_MAX
    }
}
