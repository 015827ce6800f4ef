/*
 * Maps numeric RTX64 status codes to readable English messages, so a code returned by the runtime
 * can be shown as text. Named integer constants give each code a symbol, and a static constructor
 * fills one shared dictionary keyed by those same constants, which keeps each symbol and its
 * message tied together. Values run without gaps from 0x20000001 to 0x20000061 and fall roughly
 * into licensing, internal, subsystem and TCP/IP stack start/stop, monitoring, warning,
 * network-interface configuration and device codes. Callers read the dictionary; the class holds
 * no other state and needs no setup call.
 */
using System.Collections.Generic;

namespace RennoLix.RTX64
{
    /// <summary>
    /// The class has no access modifier, so as a top-level type it is internal and only this
    /// assembly can use the constants or the table. Being static, it has no instances; all access
    /// goes through the type name.
    /// </summary>
    static class RTX64ErrorCodes
    {
        /// <summary>
        /// Keys are the constants below and values are the messages. The static constructor sets
        /// this field before any code can read it, so readers never see it null. The field is not
        /// readonly, so assigning a new dictionary here replaces the table for every caller. The
        /// indexer throws KeyNotFoundException for a code that has no entry, so TryGetValue is the
        /// call to use when a code may come from outside this set.
        /// </summary>
        internal static Dictionary<int, string> ErrorCodes;

        /// <summary>
        /// Constants are compiled into each place that uses them. Comparing a returned status
        /// against these names therefore does not run the static constructor or build the
        /// dictionary; only touching ErrorCodes does. Each value is one more than the one before
        /// it, starting here at 0x20000001. A new code takes the next unused value (0x20000062
        /// after the last one here) and also needs its own dictionary entry, because a constant on
        /// its own yields no message.
        /// </summary>
        internal const int RT_ERROR_NO_RUNTIME_LICENSE = 0x20000001;
    internal const int RT_ERROR_EXPIRED_RUNTIME_LICENSE = 0x20000002;
    internal const int RT_ERROR_NO_LICENSE = 0x20000003;
    internal const int RT_ERROR_MODULE_NO_SDK_LICENSE = 0x20000004;
    internal const int RT_ERROR_MODULE_EVAL_SDK_LICENSE = 0x20000005;
    internal const int RT_ERROR_MODULE_LICENSE_INFO_MISSING = 0x20000006;
    internal const int RT_ERROR_MODULE_LICENSE_INFO_CORRUPT = 0x20000007;
    internal const int RT_ERROR_MODULE_UNSUPPORTED_SDK = 0x20000008;
    internal const int RT_ERROR_CORRUPT_LICENSE_DATA = 0x20000009;
    internal const int RT_ERROR_SERVICE_ACCESS_FAILURE = 0x2000000A;
    /// <summary>
    /// The number in an internal error's name does not follow from its value. For example,
    /// RT_ERROR_INTERNAL_1 is 0x2000000B (low part 11), and RT_ERROR_INTERNAL_14 further down is
    /// 0x2000001C. Map a value to its message text through the dictionary or the name, never by
    /// arithmetic on the value.
    /// </summary>
    internal const int RT_ERROR_INTERNAL_1 = 0x2000000B;
    internal const int RT_ERROR_INTERNAL_2 = 0x2000000C;
    internal const int RT_ERROR_INTERNAL_3 = 0x2000000D;
    internal const int RT_ERROR_INTERNAL_4 = 0x2000000E;
    internal const int RT_ERROR_INTERNAL_5 = 0x2000000F;
    internal const int RT_ERROR_INTERNAL_6 = 0x20000010;
    internal const int RT_ERROR_INTERNAL_7 = 0x20000011;
    internal const int RT_ERROR_INTERNAL_8 = 0x20000012;
    internal const int RT_ERROR_INTERNAL_9 = 0x20000013;
    internal const int RT_ERROR_INTERNAL_10 = 0x20000014;
    internal const int RT_ERROR_INTERNAL_11 = 0x20000015;
    internal const int RT_ERROR_INTERNAL_12 = 0x20000016;
    internal const int RT_ERROR_INTERNAL_13 = 0x20000017;
    /// <summary>
    /// Its message is the longest in the table and names specific import libraries. Callers that
    /// show messages in fixed-width space should expect text of several sentences here and in the
    /// SDK-license codes above.
    /// </summary>
    internal const int RT_ERROR_INVALID_BINARY_FORMAT = 0x20000018;
    internal const int RT_ERROR_RESTART_SUBSYSTEM = 0x20000019;
    internal const int RT_ERROR_SUBSYSTEM_NOT_CONFIGURED = 0x2000001A;
    /// <summary>
    /// This and the subsystem codes that follow describe a failed precondition on an API call, not
    /// a fault inside the runtime. The message text says what state or input was expected.
    /// </summary>
    internal const int RT_ERROR_STRUCTURE_TOO_SMALL = 0x2000001B;
    internal const int RT_ERROR_INTERNAL_14 = 0x2000001C;
    internal const int RT_ERROR_NO_STACK_LICENSE = 0x2000001D;
    /// <summary>
    /// The two lock-failure codes, this one and RT_ERROR_NETWORK_STARTSTOP_LOCK_FAILURE at
    /// 0x20000028, differ only in which mutex was not acquired. The subsystem mutex guards
    /// subsystem start/stop; the network mutex guards TCP/IP stack start/stop.
    /// </summary>
    internal const int RT_ERROR_SUBSYSTEM_STARTSTOP_LOCK_FAILURE = 0x2000001E;
    internal const int RT_ERROR_TIMEOUT_STARTING_SUBSYSTEM = 0x2000001F;
    internal const int RT_ERROR_TIMEOUT_STOPPING_SUBSYSTEM = 0x20000020;
    internal const int RT_ERROR_TIMEOUT_STARTING_NETWORK = 0x20000021;
    internal const int RT_ERROR_INTERNAL_15 = 0x20000022;
    internal const int RT_ERROR_INTERNAL_16 = 0x20000023;
    /// <summary>
    /// The four codes from here to 0x20000027 pair up. NOT_STARTED and NOT_STOPPED report the wrong
    /// current state for the requested operation. The two PROCESSES_RUNNING codes give the reasons
    /// a stop request is refused while real-time or proxy processes remain.
    /// </summary>
    internal const int RT_ERROR_SUBSYSTEM_NOT_STARTED = 0x20000024;
    internal const int RT_ERROR_SUBSYSTEM_NOT_STOPPED = 0x20000025;
    internal const int RT_ERROR_RTSS_PROCESSES_RUNNING = 0x20000026;
    internal const int RT_ERROR_PROXY_PROCESSES_RUNNING = 0x20000027;
    internal const int RT_ERROR_NETWORK_STARTSTOP_LOCK_FAILURE = 0x20000028;
    internal const int RT_ERROR_NETWORK_NOT_STARTED = 0x20000029;
    internal const int RT_ERROR_NETWORK_NOT_STOPPED = 0x2000002A;
    internal const int RT_ERROR_INTERNAL_17 = 0x2000002B;
    internal const int RT_ERROR_NETWORK_NOT_INSTALLED = 0x2000002C;
    internal const int RT_ERROR_INTERNAL_18 = 0x2000002D;
    internal const int RT_ERROR_NETWORK_CLIENTS_EXIST = 0x2000002E;
    /// <summary>
    /// The maximum of 99 interfaces for the next code appears only in its message text. No constant
    /// here holds that limit, so the text alone records it.
    /// </summary>
    internal const int RT_ERROR_SUBSYSTEM_START_STOP_IN_PROGRESS = 0x2000002F;
    internal const int RT_ERROR_RESTART_NETWORK = 0x20000030;
    internal const int RT_ERROR_TOO_MANY_NETWORK_INTERFACES = 0x20000031;
    /// <summary>
    /// The four ALREADY codes from here to 0x20000035 report a request that matches the current
    /// monitoring state, such as enabling monitoring that is already enabled. 0x20000036 and
    /// 0x20000037 instead report a state that blocks the request.
    /// </summary>
    internal const int RT_ERROR_MONITORING_ALREADY_ENABLED = 0x20000032;
    internal const int RT_ERROR_MONITORING_ALREADY_DISABLED = 0x20000033;
    internal const int RT_ERROR_MONITORING_ALREADY_STARTED = 0x20000034;
    internal const int RT_ERROR_MONITORING_ALREADY_STOPPED = 0x20000035;
    internal const int RT_ERROR_MONITORING_IS_STARTED = 0x20000036;
    internal const int RT_ERROR_MONITORING_NOT_ENABLED = 0x20000037;
    internal const int RT_ERROR_RESTART_WINDOWS = 0x20000038;
    internal const int RT_ERROR_NETWORK_STOP_TIMEOUT = 0x20000039;
    internal const int RT_ERROR_INTERNAL_19 = 0x2000003A;
    internal const int RT_ERROR_INTERNAL_20 = 0x2000003B;
    internal const int RT_ERROR_INTERNAL_21 = 0x2000003C;
    /// <summary>
    /// Only these two codes use the RT_WARNING prefix, and their messages say the API succeeded
    /// after adjusting configured values. The dictionary stores them the same way as errors, so
    /// only the name prefix or the message text tells a caller that the operation went through.
    /// </summary>
    internal const int RT_WARNING_INCONSISTENT_PROCESSOR_CONFIGURATION = 0x2000003D;
    internal const int RT_WARNING_TIMER_VALUES_ROUNDED = 0x2000003E;
    internal const int RT_ERROR_INTERNAL_22 = 0x2000003F;
    internal const int RT_ERROR_INTERNAL_23 = 0x20000040;
    internal const int RT_ERROR_INTERNAL_24 = 0x20000041;
    /// <summary>
    /// From 0x20000042 to 0x20000059, every code except RT_ERROR_INTERNAL_25 at 0x20000058 names
    /// one network-interface configuration field that failed validation. The matching message names
    /// the field, so a caller can point the user at the setting to correct.
    /// </summary>
    internal const int RT_ERROR_FRIENDLY_NAME_INVALID = 0x20000042;
    internal const int RT_ERROR_DRIVER_INVALID = 0x20000043;
    internal const int RT_ERROR_FILTER_DRIVER_INVALID = 0x20000044;
    internal const int RT_ERROR_DEVICE_INSTANCE_ID_INVALID = 0x20000045;
    internal const int RT_ERROR_GATEWAY_INVALID = 0x20000046;
    internal const int RT_ERROR_PCI_BUS_LOCATION_INVALID = 0x20000047;
    internal const int RT_ERROR_IPV6_ADDRESS_INVALID = 0x20000048;
    internal const int RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_SMALL = 0x20000049;
    internal const int RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_HIGH = 0x2000004A;
    internal const int RT_ERROR_IPV4_ADDRESS_INVALID = 0x2000004B;
    internal const int RT_ERROR_NETMASK_INVALID = 0x2000004C;
    internal const int RT_ERROR_IPV6_PREFIX_INVALID = 0x2000004D;
    internal const int RT_ERROR_INTERRUPT_PRIORITY_INVALID = 0x2000004E;
    internal const int RT_ERROR_MTU_INVALID = 0x2000004F;
    internal const int RT_ERROR_RECEIVEIDEALPROCESSOR_INVALID = 0x20000050;
    internal const int RT_ERROR_INTERRUPTIDEALPROCESSOR_INVALID = 0x20000051;
    internal const int RT_ERROR_LINKSTATUSIDEALPROCESSOR_INVALID = 0x20000052;
    internal const int RT_ERROR_LINK_STATUS_PRIORITY_INVALID = 0x20000053;
    internal const int RT_ERROR_RECEIVE_PRIORITY_INVALID = 0x20000054;
    internal const int RT_ERROR_INTERRUPT_TYPE_INVALID = 0x20000055;
    internal const int RT_ERROR_NUMBER_OF_RECEIVE_BUFFERS_INVALID = 0x20000056;
    internal const int RT_ERROR_NUMBER_OF_TRANSMIT_BUFFERS_INVALID = 0x20000057;
    internal const int RT_ERROR_INTERNAL_25 = 0x20000058;
    internal const int RT_ERROR_LINK_STATUS_INVALID = 0x20000059;
    /// <summary>
    /// The codes from here to 0x2000005F cover the search path and the steps of bringing up a
    /// network device: choosing the interrupt type, attaching the interrupt, translating the PCI
    /// bus address, mapping registers and checking the adapter MAC address.
    /// </summary>
    internal const int RT_ERROR_DUPLICATE_SEARCH_PATH = 0x2000005A;
    internal const int RT_ERROR_INCORRECT_INTERRUPT_TYPE = 0x2000005B;
    internal const int RT_ERROR_FAILED_TO_ATTACH_INTERRUPT = 0x2000005C;
    internal const int RT_ERROR_TRANSLATING_PCI_BUS_ADDRESS = 0x2000005D;
    internal const int RT_ERROR_MAPPING_REGISTERS = 0x2000005E;
    internal const int RT_ERROR_MAC_ADDRESS_MISMATCH = 0x2000005F;

    /// <summary>
    /// These two codes drop the RT_ERROR_ prefix but continue the same sequence: 0x20000060 and
    /// 0x20000061 come right after 0x2000005F. RT_INVALID_INTERRUPT_PRIORITY is a separate value
    /// from RT_ERROR_INTERRUPT_PRIORITY_INVALID (0x2000004E), so a check against one will not match
    /// the other.
    /// </summary>
    internal const int RT_NAL_PROCESS_ALREADY_LOADED = 0x20000060;
    internal const int RT_INVALID_INTERRUPT_PRIORITY = 0x20000061;


    
       


        /// <summary>
        /// The runtime calls a static constructor at most once, before the first access to
        /// ErrorCodes. If it throws, that access and every later one throw
        /// TypeInitializationException, and no code in the process can look up any message.
        /// </summary>
        static RTX64ErrorCodes()
        {
            // The collection initializer calls Add for each pair, so each key may appear only
            // once. A repeated constant throws ArgumentException while the table is built, which
            // then shows up as TypeInitializationException. Entries use the named constants rather
            // than literal numbers, so changing a constant's value moves its message with it. The
            // order of entries does not affect lookup; it follows the order of the constants above
            // so that gaps are easy to spot.
            ErrorCodes = new Dictionary<int, string>()
            {
                {RT_ERROR_NO_RUNTIME_LICENSE, "No RTX64 runtime license is available. "},
                {RT_ERROR_EXPIRED_RUNTIME_LICENSE, "The RTX64 runtime license has expired."},
                {RT_ERROR_NO_LICENSE, "No valid license was found for the given product feature code."},
                {RT_ERROR_MODULE_NO_SDK_LICENSE, "No RTX64 SDK license was available when this application (or an RTDLL on which it depends) was built. You may be able to resolve this error by rebuilding the application."},
                {RT_ERROR_MODULE_EVAL_SDK_LICENSE, "This application (or an RTDLL on which it depends) was built with an evaluation RTX64 SDK license. It cannot be executed when the RTX64 runtime license is a retail license.  You may be able to resolve this error by rebuilding the application."},
                {RT_ERROR_MODULE_LICENSE_INFO_MISSING, "This application (or an RTDLL on which it depends) is missing important RTX64 license information. You may be able to resolve this error by rebuilding the application."},
                {RT_ERROR_MODULE_LICENSE_INFO_CORRUPT, "This application (or an RTDLL on which it depends) contains corrupted license information. You may be able to resolve this error by rebuilding the application."},
                {RT_ERROR_MODULE_UNSUPPORTED_SDK, "One or more object files in this application (or an RTDLL on which it depends) were built using an RTX64 SDK version that is incompatible with the current RTX64 runtime. You may be able to resolve this error by rebuilding the application."},
{RT_ERROR_CORRUPT_LICENSE_DATA, "License data is corrupt."},
{RT_ERROR_SERVICE_ACCESS_FAILURE, "RTX64 Subsystem was unable to communicate with required services."},
{RT_ERROR_INTERNAL_1, "Internal error 1.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_2, "Internal error 2.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_3, "Internal error 3.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_4, "Internal error 4.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_5, "Internal error 5.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_6, "Internal error 6.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_7, "Internal error 7.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_8, "Internal error 8.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_9, "Internal error 9.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_10, "Internal error 10.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_11, "Internal error 11.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_12, "Internal error 12.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_13, "Internal error 13.  Please contact RennoLix support for more information. "},
{RT_ERROR_INVALID_BINARY_FORMAT, "Attempt to load a library that is not an RTDLL. RTSS applications and RTDLL libraries cannot link implicitly or explicitly to Windows dynamic link libraries (DLLs). Please make sure your project's linker inputs do not contain references to kernel32.lib, user32.lib, or any other Windows DLL import library."},
{RT_ERROR_RESTART_SUBSYSTEM, "The RTX64 subsystem needs to be restarted for a configuration change to take effect."},
{RT_ERROR_SUBSYSTEM_NOT_CONFIGURED, "The RTX64 subsystem is not configured, but an operation was attempted that requires it to be configured."},
{RT_ERROR_STRUCTURE_TOO_SMALL, "A structure passed to an API is too small."},
{RT_ERROR_INTERNAL_14, "Internal error 14.  Please contact RennoLix support for more information. "},
{RT_ERROR_NO_STACK_LICENSE, "The RTX64 TCP/IP stack has no license, but an operation was attempted that requires it to be licensed."},
{RT_ERROR_SUBSYSTEM_STARTSTOP_LOCK_FAILURE, "An operation failed to acquire the mutex that serializes starting/stopping the RTX64 subsystem."},
{RT_ERROR_TIMEOUT_STARTING_SUBSYSTEM, "A timeout occurred while attempting to start the RTX64 subsystem."},
{RT_ERROR_TIMEOUT_STOPPING_SUBSYSTEM, "A timeout occurred while attempting to stop the RTX64 subsystem."},
{RT_ERROR_TIMEOUT_STARTING_NETWORK, "A timeout occurred while attempting to start the RTX64 TCP/IP stack."},
{RT_ERROR_INTERNAL_15, "Internal error 15.  Please contact RennoLix support for more information. "},
{RT_ERROR_INTERNAL_16, "Internal error 16.  Please contact RennoLix support for more information. "},
{RT_ERROR_SUBSYSTEM_NOT_STARTED, "The RTX64 subsystem is not started but an operation was attempted that requires it to be started."},
{RT_ERROR_SUBSYSTEM_NOT_STOPPED, "The subsystem is not stopped but an operation was attempted that requires it to be stopped."},
{RT_ERROR_RTSS_PROCESSES_RUNNING, "The subsystem cannot be stopped, because one or more real-time processes are running."},
{RT_ERROR_PROXY_PROCESSES_RUNNING, "The subsystem cannot be stopped, because one or more real-time proxy processes are running."},
{RT_ERROR_NETWORK_STARTSTOP_LOCK_FAILURE, "An operation failed to acquire the mutex that serializes starting/stopping the RTX64 TCP/IP stack."},
{RT_ERROR_NETWORK_NOT_STARTED, "The RTX64 TCP/IP stack is not started but an operation was attempted that requires it to be started."},
{RT_ERROR_NETWORK_NOT_STOPPED, "The RTX64 TCP/IP stack is not stopped but an operation was attempted that requires it to be stopped."},
{RT_ERROR_INTERNAL_17, "Internal error 17.  Please contact RennoLix support for more information."},
{RT_ERROR_NETWORK_NOT_INSTALLED, "An operation was attempted that requires the RTX64 TCP/IP stack to be installed, but it is not installed."},
{RT_ERROR_INTERNAL_18, "Internal error 18.  Please contact RennoLix support for more information."},
{RT_ERROR_NETWORK_CLIENTS_EXIST, "The RTX64 TCP/IP stack cannot be stopped, because one or more stack client processes are still running."},
{RT_ERROR_SUBSYSTEM_START_STOP_IN_PROGRESS, "The subsystem is bus starting or stopping."},
{RT_ERROR_RESTART_NETWORK, "The RTX64 TCP/IP stack and NAL need to be restarted for configuration changes to take effect."},
{RT_ERROR_TOO_MANY_NETWORK_INTERFACES, "There are no interface slots left. The maximum number of interfaces is 99."},
{RT_ERROR_MONITORING_ALREADY_ENABLED, "Monitoring is already enabled."},
{RT_ERROR_MONITORING_ALREADY_DISABLED, "Monitoring is already disabled."},
{RT_ERROR_MONITORING_ALREADY_STARTED, "Monitoring is already started."},
{RT_ERROR_MONITORING_ALREADY_STOPPED, "Monitoring is already stopped."},
{RT_ERROR_MONITORING_IS_STARTED, "Monitoring cannot be disabled, because it is started."},
{RT_ERROR_MONITORING_NOT_ENABLED, "Monitoring cannot be disabled, because it is started."},
{RT_ERROR_RESTART_WINDOWS, "Windows needs to be restarted."},
{RT_ERROR_NETWORK_STOP_TIMEOUT, "A timeout occurred while attempting to stop the RTX64 TCP/IP stack."},
{RT_ERROR_INTERNAL_19, "Internal error 19.  Please contact RennoLix support for more information."},
{RT_ERROR_INTERNAL_20, "Internal error 20.  Please contact RennoLix support for more information."},
{RT_ERROR_INTERNAL_21, "Internal error 21.  Please contact RennoLix support for more information."},
{RT_WARNING_INCONSISTENT_PROCESSOR_CONFIGURATION, "An API succeeded but needed to modify configured processor numbers to prevent invalid process numbers."},
{RT_WARNING_TIMER_VALUES_ROUNDED, "An API succeeded but needed to modify configured timers or timeout values to maintain RTX64 subsystem consistency."},
{RT_ERROR_INTERNAL_22, "Internal error 22.  Please contact RennoLix support for more information."},
{RT_ERROR_INTERNAL_23, "Internal error 23.  Please contact RennoLix support for more information."},
{RT_ERROR_INTERNAL_24, "Internal error 24.  Please contact RennoLix support for more information."},
{RT_ERROR_FRIENDLY_NAME_INVALID, "Network interface configuration friendly name is invalid."},
{RT_ERROR_DRIVER_INVALID, "Network interface configuration driver name is invalid."},
{RT_ERROR_FILTER_DRIVER_INVALID, "Network interface configuration filter driver name is invalid."},
{RT_ERROR_DEVICE_INSTANCE_ID_INVALID, "Network interface configuration instance ID is invalid."},
{RT_ERROR_GATEWAY_INVALID, "Network interface configuration gateway is invalid."},
{RT_ERROR_PCI_BUS_LOCATION_INVALID, "Network interface configuration PCI BUS location is invalid."},
{RT_ERROR_IPV6_ADDRESS_INVALID, "Network interface configuration IPV6 address is invalid."},
{RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_SMALL, "Network interface configuration number of IPv4 configurations is too small."},
{RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_HIGH, "Network interface configuration number of IPv4 configurations is too high."},
{RT_ERROR_IPV4_ADDRESS_INVALID, "Network interface configuration IPv4 address is invalid."},
{RT_ERROR_NETMASK_INVALID, "Network interface configuration netmask is invalid."},
{RT_ERROR_IPV6_PREFIX_INVALID, "Network interface configuration IPv6 prefix is invalid."},
{RT_ERROR_INTERRUPT_PRIORITY_INVALID, "Network interface configuration IPv6 interrupt priority is invalid."},
{RT_ERROR_MTU_INVALID, "Network interface configuration MTU is invalid."},
{RT_ERROR_RECEIVEIDEALPROCESSOR_INVALID, "Network interface configuration ReceiveIdealProcessor is invalid."},
{RT_ERROR_INTERRUPTIDEALPROCESSOR_INVALID, "Network interface configuration InterruptIdealProcessor is invalid."},
{RT_ERROR_LINKSTATUSIDEALPROCESSOR_INVALID, "Network interface configuration LinkStatusIdealProcessor is invalid."},
{RT_ERROR_LINK_STATUS_PRIORITY_INVALID, "Network interface configuration link status priority is invalid."},
{RT_ERROR_RECEIVE_PRIORITY_INVALID, "Network interface configuration receive priority is invalid."},
{RT_ERROR_INTERRUPT_TYPE_INVALID, "Network interface configuration interrupt type is invalid."},
{RT_ERROR_NUMBER_OF_RECEIVE_BUFFERS_INVALID, "Network interface configuration number of receive buffers is invalid."},
{RT_ERROR_NUMBER_OF_TRANSMIT_BUFFERS_INVALID, "Network interface configuration number of transmit buffers is invalid."},
{RT_ERROR_INTERNAL_25, "Internal error 25.  Please contact RennoLix support for more information."},
{RT_ERROR_LINK_STATUS_INVALID, "Network interface configuration link status property is invalid."},
{RT_ERROR_DUPLICATE_SEARCH_PATH, "A folder was specified more than once in the search path."},
{RT_ERROR_INCORRECT_INTERRUPT_TYPE, "The specified interrupt type is incorrect."},
{RT_ERROR_FAILED_TO_ATTACH_INTERRUPT, "Failed to attach to the interrupt."},
{RT_ERROR_TRANSLATING_PCI_BUS_ADDRESS, "Error translating the PCI bus address. "},
{RT_ERROR_MAPPING_REGISTERS, "Error mapping memory registers."},
{RT_ERROR_MAC_ADDRESS_MISMATCH, "The adapter�s MAC address does not match the configuration."},
{RT_NAL_PROCESS_ALREADY_LOADED, "Cannot start a new instance of the NAL since it is already loaded."},
{RT_INVALID_INTERRUPT_PRIORITY, "The specified interrupt priority is invalid."}

                 

            };
        }
    }
}
