/*
 * Maps runtime error and warning codes to fixed English messages that can be shown to a user. The
 * whole table is built once, before its first read, by a collection initializer that calls Add for
 * each entry in source order. Callers look messages up by enum key. Nothing here converts raw
 * integers, formats text or supplies a fallback for a code that has no entry. The numeric comments
 * inside the table are annotations for readers only, and no code checks them against the enum's
 * real values.
 */
namespace RennoLix.RTX64.Config
{
    using System.Collections.Generic;

    /// <summary>
    /// Static holder with no instance state; its one member is the lookup table below, so the table
    /// lives as long as the application domain and is filled by the type initializer.
    /// </summary>
    internal static class RTX64ErrorCodes
    {
        /// <summary>
        /// Every key must be unique. A repeated enum member makes Add throw ArgumentException
        /// during type initialization, which shows up as TypeInitializationException on first use
        /// and leaves the class unusable. Reading a code that has no entry through the indexer
        /// throws KeyNotFoundException, so use TryGetValue for codes that may be missing. Limits
        /// quoted in the messages, such as 99 interfaces, 2048 NAL clients or 12 IP addresses per
        /// interface, are only text, and this table enforces none of them.
        /// </summary>
        internal static Dictionary<RTX64ErrorCode, string> ErrorCodeDict = new Dictionary<RTX64ErrorCode, string>
        {
            // 1
            { RTX64ErrorCode.RT_ERROR_NO_RUNTIME_LICENSE,                       "No RTX64 runtime license is available." },
            // 2
            { RTX64ErrorCode.RT_ERROR_EXPIRED_RUNTIME_LICENSE,                  "The RTX64 runtime license has expired." },
            // 3
            { RTX64ErrorCode.RT_ERROR_NO_LICENSE,                               "No valid license was found for the given product feature code." },
            // 4
            { RTX64ErrorCode.RT_ERROR_MODULE_NO_SDK_LICENSE,                    "No RTX64 SDK license was available when this application (or an RTDLL on which it depends) was built. You may be able to resolve this error by rebuilding the application." },
            // 5
            { RTX64ErrorCode.RT_ERROR_MODULE_EVAL_SDK_LICENSE,                  "This application (or an RTDLL on which it depends) was built with an evaluation RTX64 SDK license. It cannot be executed when the RTX64 runtime license is a retail license. You may be able to resolve this error by rebuilding the application." },
            // 6
            { RTX64ErrorCode.RT_ERROR_MODULE_LICENSE_INFO_MISSING,              "This application (or an RTDLL on which it depends) is missing important RTX64 license information. You may be able to resolve this error by rebuilding the application." },
            // 7
            { RTX64ErrorCode.RT_ERROR_MODULE_LICENSE_INFO_CORRUPT,              "This application (or an RTDLL on which it depends) contains corrupted license information. You may be able to resolve this error by rebuilding the application." },
            // 8
            { RTX64ErrorCode.RT_ERROR_MODULE_UNSUPPORTED_SDK,                   "One or more object files in this application (or an RTDLL on which it depends) were built using an RTX64 SDK version that is incompatible with the current RTX64 runtime. You may be able to resolve this error by rebuilding the application." },
            // 9
            { RTX64ErrorCode.RT_ERROR_CORRUPT_LICENSE_DATA,                     "License data is corrupt." },
            // 10
            { RTX64ErrorCode.RT_ERROR_SERVICE_ACCESS_FAILURE,                   "RTX64 Subsystem was unable to communicate with required services." },
            // 11..23
            { RTX64ErrorCode.RT_ERROR_INTERNAL_1,                               "Internal error 1.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_2,                               "Internal error 2.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_3,                               "Internal error 3.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_4,                               "Internal error 4.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_5,                               "Internal error 5.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_6,                               "Internal error 6.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_7,                               "Internal error 7.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_8,                               "Internal error 8.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_9,                               "Internal error 9.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_10,                              "Internal error 10.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_11,                              "Internal error 11.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_12,                              "Internal error 12.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_13,                              "Internal error 13.  Please contact RennoLix support for more information." },
            // 24
            { RTX64ErrorCode.RT_ERROR_INVALID_BINARY_FORMAT,                    "Attempt to load a library that is not an RTDLL. RTSS applications and RTDLL libraries cannot link implicitly or explicitly to Windows dynamic link libraries (DLLs). Please make sure your project's linker inputs do not contain references to kernel32.lib, user32.lib, or any other Windows DLL import library." },
            // 25
            { RTX64ErrorCode.RT_ERROR_RESTART_SUBSYSTEM,                        "The RTX64 subsystem needs to be restarted for a configuration change to take effect." },
            // 26
            { RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_CONFIGURED,                 "The RTX64 subsystem is not configured, but an operation was attempted that requires it to be configured." },
            // 27, 28
            { RTX64ErrorCode.RT_ERROR_STRUCTURE_TOO_SMALL,                      "A structure passed to an API is too small." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_14,                              "Internal error 14.  Please contact RennoLix support for more information." },
            // 29
            { RTX64ErrorCode.RT_ERROR_NO_STACK_LICENSE,                         "The RTX64 TCP/IP stack has no license, but an operation was attempted that requires it to be licensed." },
            // 30
            { RTX64ErrorCode.RT_ERROR_SUBSYSTEM_STARTSTOP_LOCK_FAILURE,         "An operation failed to acquire the mutex that serializes starting/stopping the RTX64 subsystem." },
            // 31
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STARTING_SUBSYSTEM,               "A timeout occurred while attempting to start the RTX64 subsystem." },
            // 32
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STOPPING_SUBSYSTEM,               "A timeout occurred while attempting to stop the RTX64 subsystem." },
            // 33
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STARTING_NETWORK,                 "A timeout occurred while attempting to start the RTX64 TCP/IP stack." },
            // 34..35
            { RTX64ErrorCode.RT_ERROR_INTERNAL_15,                              "Internal error 15.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_16,                              "Internal error 16.  Please contact RennoLix support for more information." },
            // 36
            { RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STARTED,                    "The RTX64 subsystem is not started but an operation was attempted that requires it to be started." },
            // 37
            { RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STOPPED,                    "The subsystem is not stopped but an operation was attempted that requires it to be stopped." },
            // 38
            { RTX64ErrorCode.RT_ERROR_RTSS_PROCESSES_RUNNING,                   "The subsystem cannot be stopped, because one or more real-time processes are running." },
            // 39
            { RTX64ErrorCode.RT_ERROR_PROXY_PROCESSES_RUNNING,                  "The subsystem cannot be stopped, because one or more real-time proxy processes are running." },
            // 40
            { RTX64ErrorCode.RT_ERROR_NETWORK_STARTSTOP_LOCK_FAILURE,           "An operation failed to acquire the mutex that serializes starting/stopping the RTX64 TCP/IP stack." },
            // 41
            { RTX64ErrorCode.RT_ERROR_NETWORK_STOPPED,                          "The RTX64 TCP/IP stack is stopped." },
            // 42
            { RTX64ErrorCode.RT_ERROR_NETWORK_STARTED,                          "The RTX64 TCP/IP stack is running." },
            // 43
            { RTX64ErrorCode.RT_ERROR_INTERNAL_17,                              "Internal error 17.  Please contact RennoLix support for more information." },
            // 44
            { RTX64ErrorCode.RT_ERROR_NETWORK_NOT_INSTALLED,                    "An operation was attempted that requires the RTX64 TCP/IP stack to be installed, but it is not installed." },
            // 45
            { RTX64ErrorCode.RT_ERROR_INTERNAL_18,                              "Internal error 18.  Please contact RennoLix support for more information." },
            // 46
            { RTX64ErrorCode.RT_ERROR_NETWORK_CLIENTS_EXIST,                    "The RTX64 TCP/IP stack cannot be stopped, because one or more stack client processes are still running." },
            // 47
            { RTX64ErrorCode.RT_ERROR_SUBSYSTEM_START_STOP_IN_PROGRESS,         "The subsystem is busy starting or stopping." },
            // 48
            { RTX64ErrorCode.RT_ERROR_RESTART_NETWORK,                          "The RTX64 TCP/IP stack and NAL need to be restarted for configuration changes to take effect." },
            // 49
            { RTX64ErrorCode.RT_ERROR_TOO_MANY_NETWORK_INTERFACES,              "There are no interface slots left. The maximum number of interfaces is 99." },
            // 50
            { RTX64ErrorCode.RT_ERROR_MONITORING_ALREADY_ENABLED,               "Monitoring is already enabled." },
            // 51
            { RTX64ErrorCode.RT_ERROR_MONITORING_ALREADY_DISABLED,              "Monitoring is already disabled." },
            // 52
            { RTX64ErrorCode.RT_ERROR_MONITORING_ALREADY_STARTED,               "Monitoring is already started." },
            // 53
            { RTX64ErrorCode.RT_ERROR_MONITORING_ALREADY_STOPPED,               "Monitoring is already stopped." },
            // 54
            { RTX64ErrorCode.RT_ERROR_MONITORING_IS_STARTED,                    "Monitoring cannot be disabled, because it is started." },
            // 55
            { RTX64ErrorCode.RT_ERROR_MONITORING_NOT_ENABLED,                   "Monitoring cannot be started, paused, or resumed, because it is not enabled." },
            // 56
            { RTX64ErrorCode.RT_ERROR_RESTART_WINDOWS,                          "Windows needs to be restarted." },
            // 57
            { RTX64ErrorCode.RT_ERROR_NETWORK_STOP_TIMEOUT,                     "A timeout occurred while attempting to stop the RTX64 TCP/IP stack." },
            // 58..60
            { RTX64ErrorCode.RT_ERROR_INTERNAL_19,                              "Internal error 19.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_20,                              "Internal error 20.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_21,                              "Internal error 21.  Please contact RennoLix support for more information." },
            // 61
            { RTX64ErrorCode.RT_WARNING_INCONSISTENT_PROCESSOR_CONFIGURATION,   "An API succeeded but needed to modify configured processor numbers to prevent invalid process numbers." },
            // 62
            { RTX64ErrorCode.RT_WARNING_TIMER_VALUES_ROUNDED,                   "An API succeeded but needed to modify configured timers or timeout values to maintain RTX64 subsystem consistency." },
            // 63..65
            { RTX64ErrorCode.RT_ERROR_INTERNAL_22,                              "Internal error 22.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_23,                              "Internal error 23.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_24,                              "Internal error 24.  Please contact RennoLix support for more information." },
            // 66 - 90
            { RTX64ErrorCode.RT_ERROR_FRIENDLY_NAME_INVALID,                    "Network interface configuration friendly name is invalid." },
            { RTX64ErrorCode.RT_ERROR_DRIVER_INVALID,                           "Network interface configuration driver name is invalid." },
            { RTX64ErrorCode.RT_ERROR_FILTER_DRIVER_INVALID,                    "Network interface configuration filter driver name is invalid." },
            { RTX64ErrorCode.RT_ERROR_DEVICE_INSTANCE_ID_INVALID,               "Network interface configuration instance ID is invalid." },
            { RTX64ErrorCode.RT_ERROR_GATEWAY_INVALID,                          "Network interface configuration gateway is invalid." },
            { RTX64ErrorCode.RT_ERROR_PCI_BUS_LOCATION_INVALID,                 "Network interface configuration PCI BUS location is invalid." },
            { RTX64ErrorCode.RT_ERROR_IPV6_ADDRESS_INVALID,                     "Network interface configuration IPV6 address is invalid." },
            { RTX64ErrorCode.RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_SMALL,  "Network interface configuration number of IPv4 configurations is too small." },
            { RTX64ErrorCode.RT_ERROR_NUMBER_OF_IPV4_CONFIGURATIONS_TOO_HIGH,   "Network interface configuration number of IPv4 configurations is too high." },
            { RTX64ErrorCode.RT_ERROR_IPV4_ADDRESS_INVALID,                     "Network interface configuration IPv4 address is invalid." },
            { RTX64ErrorCode.RT_ERROR_NETMASK_INVALID,                          "Network interface configuration netmask is invalid." },
            { RTX64ErrorCode.RT_ERROR_IPV6_PREFIX_INVALID,                      "Network interface configuration IPv6 prefix is invalid." },
            { RTX64ErrorCode.RT_ERROR_INTERRUPT_PRIORITY_INVALID,               "Network interface configuration interrupt priority is invalid." },
            { RTX64ErrorCode.RT_ERROR_MTU_INVALID,                              "Network interface configuration MTU is invalid." },
            { RTX64ErrorCode.RT_ERROR_RECEIVEIDEALPROCESSOR_INVALID,            "Network interface configuration ReceiveIdealProcessor is invalid." },
            { RTX64ErrorCode.RT_ERROR_INTERRUPTIDEALPROCESSOR_INVALID,          "Network interface configuration InterruptIdealProcessor is invalid." },
            { RTX64ErrorCode.RT_ERROR_LINKSTATUSIDEALPROCESSOR_INVALID,         "Network interface configuration LinkStatusIdealProcessor is invalid." },
            { RTX64ErrorCode.RT_ERROR_LINK_STATUS_PRIORITY_INVALID,             "Network interface configuration link status priority is invalid." },
            { RTX64ErrorCode.RT_ERROR_RECEIVE_PRIORITY_INVALID,                 "Network interface configuration receive priority is invalid." },
            { RTX64ErrorCode.RT_ERROR_INTERRUPT_TYPE_INVALID,                   "Network interface configuration interrupt type is invalid." },
            { RTX64ErrorCode.RT_ERROR_NUMBER_OF_RECEIVE_BUFFERS_INVALID,        "Network interface configuration number of receive buffers is invalid." },
            { RTX64ErrorCode.RT_ERROR_NUMBER_OF_TRANSMIT_BUFFERS_INVALID,       "Network interface configuration number of transmit buffers is invalid." },
            { RTX64ErrorCode.RT_ERROR_INTERNAL_25,                              "Internal error 25.  Please contact RennoLix support for more information." },
            { RTX64ErrorCode.RT_ERROR_LINK_STATUS_INVALID,                      "Network interface configuration link status property is invalid." },
            { RTX64ErrorCode.RT_ERROR_DUPLICATE_SEARCH_PATH,                    "A folder was specified more than once in the search path." },
            // 91
            { RTX64ErrorCode.RT_ERROR_REGISTRY_MISSING,                         "An error occurred when accessing an RTX64 Registry key or value." },
            // 92
            { RTX64ErrorCode.RT_ERROR_INTERNAL_26,                              "Internal error 26.  Please contact RennoLix support for more information." },
            // 93
            { RTX64ErrorCode.RT_ERROR_SCHEDULED_PROCESS_LOCK_FAILURE,           "An operation failed to acquire the mutex that serializes scheduled process operations" },
            // 94
            { RTX64ErrorCode.RT_ERROR_INTERNAL_27,                              "Internal error 27.  Please contact RennoLix support for more information." },
            // 95
            { RTX64ErrorCode.RT_ERROR_SCHEDULED_PROCESS_NOT_FOUND,              "No scheduled process was found for the given ID or order." },
            // 96
            { RTX64ErrorCode.RT_ERROR_INCORRECT_INTERRUPT_TYPE,                 "The specified interrupt type is incorrect." },
            // 97
            { RTX64ErrorCode.RT_ERROR_FAILED_TO_ATTACH_INTERRUPT,               "Failed to attach to the interrupt." },
            // 98..99
            { RTX64ErrorCode.RT_ERROR_TRANSLATING_PCI_BUS_ADDRESS,              "Error translating the PCI bus address." },
            { RTX64ErrorCode.RT_ERROR_MAPPING_REGISTERS,                        "Error mapping memory registers." },
            // 100
            { RTX64ErrorCode.RT_ERROR_MAC_ADDRESS_MISMATCH,                     "The adapter's MAC address does not match the configuration." },
            // 101
            { RTX64ErrorCode.RT_NAL_PROCESS_ALREADY_LOADED,                     "Cannot start a new instance of the NAL since it is already loaded." },
            // 102
            { RTX64ErrorCode.RT_INVALID_INTERRUPT_PRIORITY,                     "The specified interrupt priority is invalid." },
            // 103
            { RTX64ErrorCode.RT_ERROR_INTERNAL_28,                              "Internal error 28.  Please contact RennoLix support for more information." },
            // 104
            { RTX64ErrorCode.RT_ERROR_TCPIP_MEMORY_INVALID,                     "The TCP/IP memory configuration parameter is invalid." },
            // 105
            { RTX64ErrorCode.RT_ERROR_FEATURE_NOT_AVAILABLE,                    "The feature is not available on this system. Cannot change values pertaining to this feature." },
            // 106
            { RTX64ErrorCode.RT_ERROR_INTERNAL_29,                              "Internal error 29.  Please contact RennoLix support for more information." },
            // 107
            { RTX64ErrorCode.RT_ERROR_CONSOLE_LOG_PATH_NAME_TOO_LONG,           "Maximum server console log path name length exceeded." },
            // 108
            { RTX64ErrorCode.RT_ERROR_CANT_DETERMINE_NUM_PROCESSORS,            "Unable to determine the number of processors on this system." },
            // 109..110
            { RTX64ErrorCode.RT_ERROR_INVALID_IDEAL_PROCESSOR,                  "The specified ideal processor is invalid." },
            { RTX64ErrorCode.RT_ERROR_INVALID_AFFINITY_MASK,                    "The specified affinity mask is invalid." },
            // 111
            { RTX64ErrorCode.RT_ERROR_INTERNAL_30,                              "Internal error 30.  Please contact RennoLix support for more information." },
            // 112
            { RTX64ErrorCode.RT_ERROR_MAX_MODULES_LIMIT_REACHED,                "Maximum number of loaded modules has been reached.  To change this limit, see documentation for RTX64 Registry value MaxModules." },
            // 113
            { RTX64ErrorCode.RT_ERROR_INTERNAL_31,                              "Internal error 31.  Please contact RennoLix support for more information." },
            // 114
            { RTX64ErrorCode.RT_ERROR_RTX64_BOOT_CONFIG,                        "The System is not currently booted from the RTX64 boot configuration."},
            // 115
            { RTX64ErrorCode.RT_ERROR_UNKNOWN_MONITORING_EVENT,                 "The Monitoring API called did not recognize an MF_EVENT_KIND passed into it.   This could be caused by user error or due to mismatch of SDK and Runtime."},
            // 116..117
            { RTX64ErrorCode.RT_ERROR_RTX64_TOO_MANY_CORES,                     "The number of Windows processors plus number of Rtss process exceeds the number of cores of the system."},
            { RTX64ErrorCode.RT_ERROR_MONITORING_INVALID_STATE_TRANSITION,      "Monitoring cannot transition from the current state to the requested state."},
            // 118
            { RTX64ErrorCode.RT_ERROR_MONITORING_ALREADY_PAUSED,                "Monitoring cannot be paused when it is already paused."},
            // 119..120
            { RTX64ErrorCode.RT_ERROR_CREATING_MONITOR_SESSION,                 "Monitoring cannot create session file."},
            { RTX64ErrorCode.RT_ERROR_XMITCOMPLETEIDEALPROCESSOR_INVALID,       "Network interface field XmitCompleteIdealProcessor is invalid."},
            // 121..123
            { RTX64ErrorCode.RT_ERROR_XMITCOMPLETEPRIORITY_INVALID,             "Network interface field XmitCompletePriority is invalid."},
            { RTX64ErrorCode.RT_ERROR_DEFAULTRECEIVEQUEUE_INVALID,              "Network interface field DefaultReceiveQueue is invalid."},
            { RTX64ErrorCode.RT_ERROR_NUMBEROFRECVQUEUES_INVALID,               "Network interface field NumberOfRecvQueues is invalid."},
            // 124
            { RTX64ErrorCode.RT_ERROR_NUMBEROFXMITQUEUE_INVALID,                "Network interface field NumberOfXmitQueues is invalid."},
            // 125
            { RTX64ErrorCode.RT_ERROR_MAXPACKETSIZE_INVALID,                    "Network interface field MaxPacketSize is invalid."},
            // 126
            { RTX64ErrorCode.RT_ERROR_INTERNAL_32,                              "Internal error 32.  Please contact RennoLix support for more information."},
            // 127
            { RTX64ErrorCode.RT_ERROR_NAL_STARTED,                              "The RTX64 NAL is started."},
            // 128
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STARTING_NAL,                     "Timeout starting NAL. The state of the NAL may change after this error has been generated."},
            // 129
            { RTX64ErrorCode.RT_ERROR_NAL_TERMINATED_UNEXPECTEDLY,              "NAL process terminated unexpectedly."},
            // 130
            { RTX64ErrorCode.RT_ERROR_MAXSOCKETS_INVALID,                       "The maximum sockets value for the network is invalid."},
            // 131
            { RTX64ErrorCode.RT_ERROR_MAXCONCURRENCY_INVALID,                   "The maximum concurrency value for the network is invalid."},
            // 132
            { RTX64ErrorCode.RT_ERROR_TICKINTERVAL_OUT_OF_BOUNDS,               "The tick interval for the network is out of bounds."},
            // 133
            { RTX64ErrorCode.RT_ERROR_TIMERPRIORITY_INVALID,                    "The timer thread priority for the network is invalid."},
            // 134
            { RTX64ErrorCode.RT_ERROR_TIMERIDEALPROCESSOR_INVALID,              "The timer thread's ideal processor for the network is invalid."},
            // 135
            { RTX64ErrorCode.RT_ERROR_NETWORKIDEALPROCESSOR_INVALID,            "The NAL or TCPIP stack's ideal processor is invalid."},
            // 136
            { RTX64ErrorCode.RT_ERROR_IPREASSEMBLY_INVALID,                     "The IP Reassembly value for the network is invalid."},
            // 137
            { RTX64ErrorCode.RT_ERROR_HALTIMER_INVALID,                         "The HAL Timer Period for the subsystem is invalid."},
            // 138
            { RTX64ErrorCode.RT_ERROR_DEFAULTTIMEQUANTUM_INVALID,               "The Default Time Quantum for the subsystem is invalid."},
            // 139
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STOPPING_NAL,                     "Timeout stopping NAL. The state of the NAL may change after this error has been generated."},
            // 140
            { RTX64ErrorCode.RT_ERROR_NAL_STOPPED,                              "The RTX64 NAL is stopped."},
            // 141
            { RTX64ErrorCode.RT_ERROR_NAL_CLIENTS_EXIST,                        "Cannot stop the NAL because NAL clients are running."},
            // 142
            { RTX64ErrorCode.RT_ERROR_TCPIP_CLIENTS_EXIST,                      "Cannot stop the RT-TCP/IP because Stack clients are running."},
            // 143
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_QUERYING_NAL_STATUS,              "A timeout occurred while querying NAL status."},
            // 144
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_QUERYING_TCPIP_STATUS,            "A timeout occurred while querying TCPIP status."},
            // 146
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_QUERYING_INTERFACE_STATUS,        "A timeout occurred while querying network interface status."},
            // 147
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_QUERYING_NAL_CLIENT_PIDS,         "A timeout occurred while querying NAL client process IDs."},
            // 148            
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_QUERYING_TCPIP_CLIENT_PIDS,       "A timeout occurred while querying TCPIP client process IDs."},
            // 149
            { RTX64ErrorCode.RT_ERROR_INVALID_NAL_THREAD_PRIORITY,              "Invalid NAL thread priority."},
            // 150
            { RTX64ErrorCode.RT_ERROR_TOO_MANY_NAL_CLIENTS,                     "Cannot initialize more NAL clients. The maximum number of NAL clients is 2048."},
            // 151
            { RTX64ErrorCode.RT_ERROR_TCPIP_STACK_TERMINATED_UNEXPECTEDLY,      "The RTX64 TCP/IP stack terminated unexpectedly."},
            // 152
            { RTX64ErrorCode.RT_ERROR_TOO_MANY_IP_ADDRESSES,                    "Cannot configure more than 12 IP addresses for a single interface."},
            // 153
            { RTX64ErrorCode.RT_ERROR_RESTART_TCPIP,                            "The RTX64 TCP/IP stack to be restarted for configuration changes to take effect."},
            // 154
            { RTX64ErrorCode.RT_ERROR_TCPIP_STACK_FATAL_ERROR,                  "Fatal error in the RTX64 TCP/IP stack."},
            // 155
            { RTX64ErrorCode.RT_ERROR_STACK_NOT_INSTALLED,                      "The RTX64 TCP/IP stack is not installed."},
            // 156
            { RTX64ErrorCode.RT_ERROR_STACK_STARTED,                            "The RTX64 TCP/IP stack is already started."},
            // 157
            { RTX64ErrorCode.RT_ERROR_STACK_STOPPED,                            "The RTX64 TCP/IP stack is already stopped."},
            // 158
            { RTX64ErrorCode.RT_ERROR_STACK_STOP_TIMEOUT,                       "The RTX64 TCP/IP stack timed out while trying to stop."},
            // 159
            { RTX64ErrorCode.RT_ERROR_INTERNAL_33,                              "Internal error 33.  Please contact RennoLix support for more information."},
            // 160
            { RTX64ErrorCode.RT_ERROR_INTERFACE_NOT_CONVERTED,                  "Network interface is not converted to RTX64."},
            // 161
            { RTX64ErrorCode.RT_ERROR_INTERNAL_34,                              "Internal error 34.  Please contact RennoLix support for more information."},
            // 162
            { RTX64ErrorCode.RT_ERROR_TICKINTERVAL_NOT_MULTIPLE_OF_HAL_TIMER,   "The tick interval for the network is not a multiple of HAL timer interval."},
            // 163
            { RTX64ErrorCode.RT_ERROR_DUPLICATE_IPV4,                           "A duplicate IPV4 address was found."},
            // 164
            { RTX64ErrorCode.RT_ERROR_INVALID_TCPIP_SUPPORT,                    "TCPIP support is in an invalid configuration for this interface."},
            // 165
            { RTX64ErrorCode.RT_ERROR_SCHEDULED_PROCESS_INIT_MEMORY_INVALID,    "Scheduled process initial memory size is invalid. The minimum value for the initial memory size is 64 and the maximum is 3/4 of the amount of RAM in the system or 4 GB, whichever is smaller."},
            // 166
            { RTX64ErrorCode.RT_ERROR_SCHEDULED_PROCESS_EXPAND_MEMORY_INVALID,  "Scheduled process expand memory size is invalid. The minimum value for the expand memory size is 64 and the maximum is 3/4 of the amount of RAM in the system or 4 GB, whichever is smaller."},
            // 167
            { RTX64ErrorCode.RT_ERROR_INTERNAL_35,                              "Internal error 35.  Please contact RennoLix support for more information." },
            // 168
            { RTX64ErrorCode.RT_ERROR_NALDISPATCHIDEALPROCESSOR_INVALID,        "The NAL dispatch thread's ideal processor is invalid."},
            // 169
            { RTX64ErrorCode.RT_ERROR_MEMORY_CORRUPTION,                        "Memory corruption detected."},
            // 170
            { RTX64ErrorCode.RT_ERROR_API_REPLACED,                             "This API has been replaced." },
            // 171
            { RTX64ErrorCode.RT_ERROR_INVALID_REMOTE_DEBUGGER_PORT,             "The remote debugger's port parameter is invalid."},
            // 172
            { RTX64ErrorCode.RT_ERROR_INVALID_REMOTE_DEBUGGER_NAME,             "The remote debugger's name parameter is invalid."},
            // 173
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STOPPING_DEBUGGER_LISTEN,         "The remote debugger did not stop listening after being given the command to stop."},
            // 174
            { RTX64ErrorCode.RT_ERROR_TIMEOUT_STARTING_DEBUGGER_LISTEN,         "The remote debugger did not start listening after being given the command to start."},
            // 175
            { RTX64ErrorCode.RT_ERROR_DEBUGGER_LISTENING,                       "The remote debugger Host Settings cannot be altered while the debugger is actively listening."},
            // 176
            { RTX64ErrorCode.RT_ERROR_MONITORING_LOGS_FULL,                     "The folder for Monitoring Logs has hit it's designated capacity"},
            // 177
            { RTX64ErrorCode.RT_ERROR_MONITORING_FOLDER_DOES_NOT_EXIST,         "The monitoring folder is not present on this machine"},
            // 178
            { RTX64ErrorCode.RT_ERROR_TCPIP_HEAP_MSPACE_INVALID,                "The TCP/IP MSpace size must be at least 2176 KB larger than the TCP/IP Memory configuration parameter when auto-expand of the TCP/IP MSpaces is disabled."},
            // 179
            { RTX64ErrorCode.RT_ERROR_DUPLICATE_IPV6,                           "A duplicate IPv6 address was found."},
            // 180
            { RTX64ErrorCode.RT_ERROR_TIMEREXECUTEPRIORITY_INVALID,             "The TCP/IP stack's timer execute priority value is invalid."},
            // 181
            { RTX64ErrorCode.RT_ERROR_MTBSIZE_INVALID,                          "The MTBSize for monitoring is invalid."},
            // 182
            { RTX64ErrorCode.RT_ERROR_MONLOGSIZE_INVALID,                       "The size specified for the monitoring log folder is invalid."},
            // 183
            { RTX64ErrorCode.RT_ERROR_SPEED_DUPLEX_INVALID,                     "Network interface field Speed Duplex is invalid."},
            // 184
            { RTX64ErrorCode.RT_ERROR_IPV4_HOST_ID_INVALID,                     "Network interface Host ID is invalid."},
            // 185
            { RTX64ErrorCode.RT_ERROR_IPV4_NETWORK_ID_INVALID,                  "Network interface Network ID is invalid."},
            // 186
            { RTX64ErrorCode.RT_ERROR_INTERNAL_36,                              "Internal error 36.  Please contact RennoLix support for more information."},
            // 187
            { RTX64ErrorCode.RT_ERROR_MAXPACKETSIZE_TOO_LARGE,                  "Network interface maximum packet larger than supported."},
            // 188
            { RTX64ErrorCode.RT_ERROR_TCPIP_PRIORITY_RELATION_INVALID,          "TCP/IP configuration parameter Timer Priority must be less than configuration parameter Timer Execute Priority."},
            // 189
            { RTX64ErrorCode.RT_ERROR_UNSUPPORTED_MODULE_TYPE,                  "Module is not an RTSS or RTDLL file."},
            // 190
            { RTX64ErrorCode.RT_ERROR_DUPLICATE_NETWORK_DEVICE,                 "A network interface using the same device was found."}
        };
    };
}
