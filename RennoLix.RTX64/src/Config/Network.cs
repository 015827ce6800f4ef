using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTFW;
using RennoLix.RTX64.Utility;

namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// A class used to manage the RTX64 network
	/// </summary>
	public class Network : RTX64Object, IConfigNetwork
	{
		/// <summary>
		/// Contains <see cref="IConfigNetwork"/> information about the TCPIP stack.
		/// </summary>
		public TCPIP TCPIPStack { get; internal set; }

		/// <summary>
		/// Contains <see cref="IConfigNetwork"/> information about the network abstraction layer (NAL).
		/// </summary>
		public NAL NALStack { get; internal set; }

		#region Public functions
		/// <summary>
		/// Reads or sets the network verbosity flag. Verbose logging should only be turned on for deep debugging, since enabling verbose logging will slow the system down dramatically.
		/// Note: Requires a restart of the RTX64 subsystem.
		/// </summary>
		public bool Verbose
		{
			get
			{
				// Frame 1 names the caller of the property rather than the property itself, so
				// error messages cite whatever code read or wrote Verbose.
				bool verbose = false;
				if (!RTFWNativeMethods.RtfwGetNetworkVerbosity(out verbose))
				{
					int ex = Marshal.GetLastWin32Error();
					string msg = Utility.Utility.ErrorCodeToString((uint)ex);
					using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + " in Network.\n\n" + msg, ex))
					{
						throw e;
					}
				}
				return verbose;
			}
			set
			{
				// No value comparison and no change notification are done here, unlike the other
				// setters in this area.
				if (!RTFWNativeMethods.RtfwSetNetworkVerbosity(value))
				{
					int ex = Marshal.GetLastWin32Error();
					string msg = Utility.Utility.ErrorCodeToString((uint)ex);
					using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + " in Network.\n\n" + msg, ex))
					{
						throw e;
					}
				}
			}
		}

		/// <summary>
		/// Resets the Verbose to its default values.
		/// </summary>
		public void ResetVerbose()
		{
			object value, def, restart;
			Product.GetConfigValues(Product.ConfigParameter.NETWORK_VERBOSE, string.Empty, string.Empty, out value, out restart, out def);
			Verbose = (bool)value;
		}

		/// <summary>
		/// Initializes a new instance of the Network class.
		/// </summary>
		public Network()
		{
			// The TCPIP stack is created first because every CreateNetworkInterface overload takes
			// its next device name.
			TCPIPStack = new TCPIP(0);
			NALStack = new NAL();
		}

		/// <summary>
		/// Creates a new <see cref="IConfigNetworkInterface"/> that is owned by RTX64. Adding a <see cref="IConfigNetworkInterface"/> to the <see cref="IConfigNetwork"/> will require a restart of the subsystem
		/// </summary>
		/// <param name="name">The network interface name</param>
		/// <param name="driver">Either "RtssinIXgbe.sys" or "EmulatedNIC.sys" (case insensitive)</param>
		/// <param name="supportTCPIP">Determines whether TCPIP support is available</param>
		/// <param name="ipv4Address">The IPv4 AddressV4</param>
		/// <param name="netmask">The subnet mask for the IPv4 address</param>
		/// <param name="deviceInstanceID">The unique device ID</param>
		/// <param name="receiveIdealProcessor">The ideal processor for receive operations</param>
		/// <param name="interruptIdealProcessor">The ideal processor for interrupt handling</param>
		/// <param name="linkStatus">Determines whether the interface is up or down</param>
		/// <param name="gateway">The IPv4 gateway</param>
		/// <param name="pciBusLocation">The PCI Bus location</param>
		/// <param name="interruptPriority">The interrupt handling priority</param>
		/// <param name="mtu">The maximum transmission unit (MTU)</param>
		/// <param name="ipv6Address">The IPv6 AddressV6</param>
		/// <param name="ipv6Prefix">The IPv6 prefix length</param>
		/// <param name="receivePriority">The receive thread priority</param>
		/// <param name="interrupt">Either MSIX or LINE_BASED</param>
		/// <param name="numReceiveBuffers">The number of receive buffers</param>
		/// <param name="numTransmitBuffers">The number of transmit buffers</param>
		/// <param name="maxPacketSize">The maximum size supported by a packet</param>
		/// <param name="defaultReceiveQueue">Sets the queueId of the default receive queue</param>
		/// <param name="numberOfReceiveQueues">Sets the total number of logical receive queues supported by the interface</param>
		/// <param name="numberOfTransmitQueues">Sets the total number of physical transmit queues supported by the interface</param>
		/// <param name="transmitCompletePriority">Sets the transmit complete queue priority</param>
		/// <param name="transmitCompleteIdealProc">Sets the transmit complete queue's ideal processor</param>
		/// <returns>Returns an <see cref="IConfigNetworkInterface"/></returns>
		public IConfigNetworkInterface CreateNetworkInterface(
			string name,
			string driver,
			bool supportTCPIP,
			string ipv4Address,
			string netmask,
			string deviceInstanceID = "",
			uint receiveIdealProcessor = 0,
			uint interruptIdealProcessor = 0,
			bool linkStatus = true,
			string gateway = "0.0.0.0",
			string pciBusLocation = "0;0;0",
			uint interruptPriority = 64,
			uint mtu = 1500,
			string ipv6Address = "Auto",
			uint ipv6Prefix = 64,
			uint receivePriority = 63,
			NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX,
			uint numReceiveBuffers = 256,
			uint numTransmitBuffers = 256,
			uint maxPacketSize = 1514,
			uint defaultReceiveQueue = 0,
			uint numberOfReceiveQueues = 1,
			uint numberOfTransmitQueues = 1,
			uint transmitCompletePriority = 62,
			uint transmitCompleteIdealProc = 0
		)
		{
			// The device name is taken from TCPIPStack for each call, even when construction of
			// the interface then fails.
			Subsystem.ThrowIfSubsystemStartingStopping();
			return new NetworkInterface(name, driver, supportTCPIP, ipv4Address, netmask, deviceInstanceID,
				receiveIdealProcessor, interruptIdealProcessor, linkStatus, gateway, pciBusLocation, interruptPriority,
				mtu, ipv6Address, ipv6Prefix, receivePriority, interrupt, numReceiveBuffers, numTransmitBuffers,
				maxPacketSize, defaultReceiveQueue, numberOfReceiveQueues, numberOfTransmitQueues, transmitCompletePriority, transmitCompleteIdealProc, TCPIPStack.NextDeviceName(), this);
		}

		/// <summary>
		/// Creates a new <see cref="IConfigNetworkInterface"/> that is owned by RTX64. Adding a <see cref="IConfigNetworkInterface"/> to the <see cref="IConfigNetwork"/> will require a restart of the subsystem
		/// </summary>
		/// <param name="name">The network interface name</param>
		/// <param name="driver">Either "RtssinIXgbe.sys" or "EmulatedNIC.sys" (case insensitive)</param>
		/// <param name="supportTCPIP">Determines whether TCPIP support is available</param>
		/// <param name="IPConfigurations">An array of IPv4 address, netmask pair configurations</param>
		/// <param name="deviceInstanceID">The unique device ID</param>
		/// <param name="receiveIdealProcessor">The ideal processor for receive operations</param>
		/// <param name="interruptIdealProcessor">The ideal processor for interrupt handling</param>
		/// <param name="linkStatus">Determines whether the interface is up or down</param>
		/// <param name="gateway">The IPv4 gateway</param>
		/// <param name="pciBusLocation">The PCI Bus location</param>
		/// <param name="interruptPriority">The interrupt handling priority</param>
		/// <param name="mtu">The maximum transmission unit (MTU)</param>
		/// <param name="ipv6Address">The IPv6 AddressV6</param>
		/// <param name="ipv6Prefix">The IPv6 prefix length</param>
		/// <param name="receivePriority">The receive thread priority</param>
		/// <param name="interrupt">Either MSIX or LINE_BASED</param>
		/// <param name="numReceiveBuffers">The number of receive buffers</param>
		/// <param name="numTransmitBuffers">The number of transmit buffers</param>
		/// <param name="maxPacketSize">The maximum size supported by a packet</param>
		/// <param name="defaultReceiveQueue">Sets the queueId of the default receive queue</param>
		/// <param name="numberOfReceiveQueues">Sets the total number of logical receive queues supported by the interface</param>
		/// <param name="numberOfTransmitQueues">Sets the total number of physical transmit queues supported by the interface</param>
		/// <param name="transmitCompletePriority">Sets the transmit complete queue priority</param>
		/// <param name="transmitCompleteIdealProc">Sets the transmit complete queue's ideal processor</param>
		/// <returns>Returns an <see cref="IConfigNetworkInterface"/></returns>
		public IConfigNetworkInterface CreateNetworkInterface(
			string name,
			string driver,
			bool supportTCPIP,
			IPv4AddressNetMaskPair[] IPConfigurations,
			string deviceInstanceID = "",
			uint receiveIdealProcessor = 0,
			uint interruptIdealProcessor = 0,
			bool linkStatus = true,
			string gateway = "0.0.0.0",
			string pciBusLocation = "0;0;0",
			uint interruptPriority = 64,
			uint mtu = 1500,
			string ipv6Address = "Auto",
			uint ipv6Prefix = 64,
			uint receivePriority = 63,
			NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX,
			uint numReceiveBuffers = 256,
			uint numTransmitBuffers = 256,
			uint maxPacketSize = 1514,
			uint defaultReceiveQueue = 0,
			uint numberOfReceiveQueues = 1,
			uint numberOfTransmitQueues = 1,
			uint transmitCompletePriority = 62,
			uint transmitCompleteIdealProc = 0
		)
		{
			Subsystem.ThrowIfSubsystemStartingStopping();
			return new NetworkInterface(name, driver, supportTCPIP, IPConfigurations, deviceInstanceID,
				receiveIdealProcessor, interruptIdealProcessor, linkStatus, gateway, pciBusLocation, interruptPriority,
				mtu, ipv6Address, ipv6Prefix, receivePriority, interrupt, numReceiveBuffers, numTransmitBuffers,
				maxPacketSize, defaultReceiveQueue, numberOfReceiveQueues, numberOfTransmitQueues, transmitCompletePriority, transmitCompleteIdealProc, TCPIPStack.NextDeviceName(), this);
		}

		/// <summary>
		/// Creates a new <see cref="IConfigNetworkInterface"/> that is owned by RTX64. Adding a <see cref="IConfigNetworkInterface"/> to the <see cref="IConfigNetwork"/> will require a restart of the subsystem
		/// </summary>
		/// <param name="name">The network interface name</param>
		/// <param name="driver">Either "RtssinIXgbe.sys" or "EmulatedNIC.sys" (case insensitive)</param>
		/// <param name="supportTCPIP">Determines whether TCPIP support is available</param>
		/// <param name="speedDuplex">Set the network interface card speed and duplex type</param>
		/// <param name="IPConfigurations">An array of IPv4 address, netmask pair configurations</param>
		/// <param name="deviceInstanceID">The unique device ID</param>
		/// <param name="receiveIdealProcessor">The ideal processor for receive operations</param>
		/// <param name="interruptIdealProcessor">The ideal processor for interrupt handling</param>
		/// <param name="linkStatus">Determines whether the interface is up or down</param>
		/// <param name="gateway">The IPv4 gateway</param>
		/// <param name="pciBusLocation">The PCI Bus location</param>
		/// <param name="interruptPriority">The interrupt handling priority</param>
		/// <param name="mtu">The maximum transmission unit (MTU)</param>
		/// <param name="ipv6Address">The IPv6 AddressV6</param>
		/// <param name="ipv6Prefix">The IPv6 prefix length</param>
		/// <param name="receivePriority">The receive thread priority</param>
		/// <param name="interrupt">Either MSIX or LINE_BASED</param>
		/// <param name="numReceiveBuffers">The number of receive buffers</param>
		/// <param name="numTransmitBuffers">The number of transmit buffers</param>
		/// <param name="maxPacketSize">The maximum size supported by a packet</param>
		/// <param name="defaultReceiveQueue">Sets the queueId of the default receive queue</param>
		/// <param name="numberOfReceiveQueues">Sets the total number of logical receive queues supported by the interface</param>
		/// <param name="numberOfTransmitQueues">Sets the total number of physical transmit queues supported by the interface</param>
		/// <param name="transmitCompletePriority">Sets the transmit complete queue priority</param>
		/// <param name="transmitCompleteIdealProc">Sets the transmit complete queue's ideal processor</param>
		/// <returns>Returns an <see cref="IConfigNetworkInterface"/></returns>
		public IConfigNetworkInterface CreateNetworkInterface(
			string name,
			string driver,
			bool supportTCPIP,
			IPv4AddressNetMaskPair[] IPConfigurations,
			NetworkInterface.SpeedDuplexType speedDuplex,
			string deviceInstanceID = "",
			uint receiveIdealProcessor = 0,
			uint interruptIdealProcessor = 0,
			bool linkStatus = true,
			string gateway = "0.0.0.0",
			string pciBusLocation = "0;0;0",
			uint interruptPriority = 64,
			uint mtu = 1500,
			string ipv6Address = "Auto",
			uint ipv6Prefix = 64,
			uint receivePriority = 63,
			NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX,
			uint numReceiveBuffers = 256,
			uint numTransmitBuffers = 256,
			uint maxPacketSize = 1514,
			uint defaultReceiveQueue = 0,
			uint numberOfReceiveQueues = 1,
			uint numberOfTransmitQueues = 1,
			uint transmitCompletePriority = 62,
			uint transmitCompleteIdealProc = 0
		)
		{
			Subsystem.ThrowIfSubsystemStartingStopping();
			return new NetworkInterface(name, driver, supportTCPIP, IPConfigurations, speedDuplex, deviceInstanceID,
				receiveIdealProcessor, interruptIdealProcessor, linkStatus, gateway, pciBusLocation, interruptPriority,
				mtu, ipv6Address, ipv6Prefix, receivePriority, interrupt, numReceiveBuffers, numTransmitBuffers,
				maxPacketSize, defaultReceiveQueue, numberOfReceiveQueues, numberOfTransmitQueues, transmitCompletePriority, transmitCompleteIdealProc, TCPIPStack.NextDeviceName(), this);
		}

		/// <summary>
		/// Deletes the <see cref="IConfigNetworkInterface"/> that is currently being managed by RTX64. Deleting a <see cref="IConfigNetworkInterface"/> from the <see cref="IConfigNetwork"/> will require a restart of the subsystem
		/// </summary>
		/// <param name="name">The name of the network interface</param>
		public void DeleteNetworkInterface(string name)
		{
			Subsystem.ThrowIfSubsystemStartingStopping();
			// Frame 0 is this method, so the error message names DeleteNetworkInterface.
			if (!RTFWNativeMethods.RtfwDeleteNetworkInterfaceW(name, 0))
			{
				int ex = Marshal.GetLastWin32Error();
				string msg = Utility.Utility.ErrorCodeToString((uint)ex);
				using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name + " in Network.\n\n" + msg, ex))
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="IConfigNetworkInterface"/> with the specified name
		/// </summary>
		/// <param name="name">The name of the network interface</param>
		/// <returns>Returns an <see cref="IConfigNetworkInterface"/>, otherwise <see cref="null"/></returns>
		public IConfigNetworkInterface GetNetworkInterfaceByName(string name)
		{
			// Each call enumerates every interface through the native layer, so lookup cost grows
			// with the number of interfaces.
			foreach (IConfigNetworkInterface nic in GetAllNetworkInterfaces())
			{
				// The match uses the current culture and ignores case, and the first match wins
				// when names differ only in case.
				if (string.Compare(nic.FriendlyName, name, StringComparison.CurrentCultureIgnoreCase) == 0)
					return nic;
			}
			return null;
		}

		/// <summary>
		/// Returns all the <see cref="IConfigNetworkInterface"/> owned by RTX64
		/// </summary>
		/// <returns>Returns a collection of <see cref="IConfigNetworkInterface"/> objects. Returns an empty collection if the subsystem isn't running.</returns>
		public IConfigNetworkInterface[] GetAllNetworkInterfaces()
		{
			IntPtr ptrSize = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UIntPtr)));
			try
			{
				// The first call passes no buffer to learn the count; error 122 is the expected
				// answer that the buffer is too small, and any other error is thrown.
				if (!RTFWNativeMethods.RtfwGetAllNetworkInterfaces(IntPtr.Zero, ptrSize, 0))
				{
					int err = Marshal.GetLastWin32Error();
					if (err != 122)         // ERROR_INSUFFICIENT_BUFFER
					{
						string msg = Utility.Utility.ErrorCodeToString((uint)err);
						using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name + " in Network.\n\n" + msg, err))
						{
							throw e;
						}
					}
				}
				// The count is read as a pointer-sized value and truncated to int; zero yields an
				// empty array without a second native call.
				if (ptrSize == IntPtr.Zero || (int)Marshal.ReadIntPtr(ptrSize) == 0)
				{
					return new IConfigNetworkInterface[0];
				}
				// The buffer holds count times the size of one structure; for example, 3
				// interfaces of 200 bytes each need 600 bytes.
				IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(new RTFW_NETWORK_INTERFACE()) * (int)Marshal.ReadIntPtr(ptrSize));
				try
				{
					IntPtr tempPtr = ptr;
					List<NetworkInterface> nics = new List<NetworkInterface>(0);
					for (int i = 0; i < (int)Marshal.ReadIntPtr(ptrSize); i++)
					{
						// Every element is written with a default structure first so the native
						// call fills defined memory, using false because nothing was there to
						// free.
						Marshal.StructureToPtr(new RTFW_NETWORK_INTERFACE(), tempPtr, false);
						tempPtr += Marshal.SizeOf(new RTFW_NETWORK_INTERFACE());
					}
					// The same size pointer is passed again, so the native side may update the
					// count; the loops below re-read it on each iteration.
					if (!RTFWNativeMethods.RtfwGetAllNetworkInterfaces(ptr, ptrSize, 0))
					{
						int err = Marshal.GetLastWin32Error();
						string msg = Utility.Utility.ErrorCodeToString((uint)err);
						using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name + " in Network.\n\n" + msg, err))
						{
							throw e;
						}
					}

					tempPtr = ptr;
					// If the second call reports more entries than were allocated, this loop reads
					// past the buffer.
					for (int i = 0; i < (int)Marshal.ReadIntPtr(ptrSize); i++)
					{
						RTFW_NETWORK_INTERFACE nic = new RTFW_NETWORK_INTERFACE();
						Marshal.PtrToStructure(tempPtr, nic);
						// Only the friendly name is kept; each returned interface is rebuilt from
						// that name and this network.
						nics.Add(new NetworkInterface(nic.FriendlyName, this));
						tempPtr += Marshal.SizeOf(new RTFW_NETWORK_INTERFACE());
					}
					return nics.ToArray();
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(ptrSize);
			}
		}
		#endregion
	}
}
