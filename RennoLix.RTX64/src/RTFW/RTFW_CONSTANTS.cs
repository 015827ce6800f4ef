/*
 * Fixed character counts for native buffers and limits, gathered in one place so the marshalled
 * layouts stay in step.
 */
namespace RennoLix.RTX64.RTFW
{
    internal static class RTFW_CONSTANTS
    {
        public const int RTFW_MAX_DEV_GUID_CHARS = 40;
        public const int RTFW_MAX_DEV_HARDWAREID_CHARS = 256;
        public const int RTFW_MAX_DEV_INSTANCEID_CHARS = 256;
        public const int RTFW_MAX_DEV_PCIBUSLOCATION_CHARS = 100;
        public const int RTFW_MAX_DEV_DESCRIPTION_CHARS = 256;

        public const int RTFW_MAX_INTERFACE_NAME_CHARS = 64;
        public const int RTFW_MAX_INTERFACE_INSTANCEID_CHARS = 255;
        public const int RTFW_MAX_INTERFACE_PCIBUSLOCATION_CHARS = 12;
        /// <summary>
        /// Sixteen characters fit the longest dotted IPv4 text, 15 characters, plus a terminator.
        /// </summary>
        public const int RTFW_IPV4ADDRESS_LENGTH = 16;
        /// <summary>
        /// Also 12 in RTX64Network.MAX_IPS_PER_INTERFACE; nothing ties the two together.
        /// </summary>
        public const int RTFW_MAX_IPS_PER_INTERFACE = 12;
        public const int RTFW_MAX_INTERFACE_IPV6ADDRESS_CHARS = 46;

        /// <summary>
        /// MAX_PATH also sizes SessionFolder's inline buffer in RTFW_MONITOR_CONFIGURATIONW.
        /// </summary>
        public const int MAX_PATH = 260;

        public const int _hostNameLength= 16;
        public const int _hostUrlInUseLength = 256;
    }
}
