/*
 * Describes a network interface and its IPv4 address pairs in the exact memory layout the native
 * Rtfw calls read and write. Sequential layout ties the field order to the native structure, so
 * fields must not be reordered, added or removed. Strings are laid out inline as fixed runs of
 * UTF-16 characters. Booleans take one byte each, because the marshaler's default for Boolean is
 * four bytes.
 */
using System;
using System.Runtime.InteropServices;
using RennoLix.RTX64.Config;

namespace RennoLix.RTX64.RTFW
{
    /// <summary>
    /// One IPv4 address and its netmask of a network interface.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RTFW_IPV4_CONFIGURATION
    {
        /// <summary>
        /// SizeConst counts characters including the terminating null, so the marshaler cuts a
        /// longer string to SizeConst - 1 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_IPV4ADDRESS_LENGTH)]
        public String IPv4Address;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_IPV4ADDRESS_LENGTH)]
        public String Netmask;
    }

    /// <summary>
    /// A network interface owned by the subsystem, as the Rtfw*NetworkInterface* calls exchange it.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class RTFW_NETWORK_INTERFACE
    {
        /// <summary>
        /// A public constant, so callers can loop over Ipv4Configurations without knowing the
        /// underlying constant.
        /// </summary>
        public const int MAX_IPV4_CONFIGURATION_ENTRIES = RTFW_CONSTANTS.RTFW_MAX_IPS_PER_INTERFACE;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_MAX_INTERFACE_NAME_CHARS)]
        public String FriendlyName;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Enabled;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.MAX_PATH)]
        public String Driver;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_MAX_INTERFACE_INSTANCEID_CHARS)]
        public String DeviceInstanceID;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean SupportTCPIP;
        public UInt32 CountIPv4Configurations;
        /// <summary>
        /// A by-value array must have exactly SizeConst entries when marshalled to native memory.
        /// The initializer gives every new instance the full length whatever
        /// CountIPv4Configurations holds, and replacing the array with one of another length makes
        /// marshalling fail.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_IPV4_CONFIGURATION_ENTRIES)]
        public RTFW_IPV4_CONFIGURATION[] Ipv4Configurations = new RTFW_IPV4_CONFIGURATION[MAX_IPV4_CONFIGURATION_ENTRIES];
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_IPV4ADDRESS_LENGTH)]
        public String Gateway;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_MAX_INTERFACE_PCIBUSLOCATION_CHARS)]
        public String PciBusLocation;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.RTFW_MAX_INTERFACE_IPV6ADDRESS_CHARS)]
        public String Ipv6Address;
        public UInt32 Ipv6Prefix;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean LinkStatus;
        public UInt32 Mtu;
        /// <summary>
        /// Enum fields are marshalled as their underlying integer type, so that type has to match
        /// the native field's size.
        /// </summary>
        public NetworkInterface.SpeedDuplexType SpeedDuplex;
        public NetworkInterface.InterruptType InterruptType;
        public UInt32 InterruptPriority;
        public UInt32 InterruptIdealProcessor;
        public UInt32 ReceivePriority;
        public UInt32 ReceiveIdealProcessor;
        public UInt32 TransmitCompletePriority;
        public UInt32 TransmitCompleteIdealProcessor;
        public UInt32 NumberReceiveBuffers;
        public UInt32 NumberTransmitBuffers;
        public UInt32 NumberOfRecvQueues;
        public UInt32 NumberOfXmitQueues;
        public UInt32 DefaultReceiveQueue;
        public UInt32 MaxPacketSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RTFW_CONSTANTS.MAX_PATH)]
        public String FilterDriver;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean FilterDriverEnabled;
    }
}
