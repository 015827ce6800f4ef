/*
 * Wraps one named RTX64 network interface kept by the native RTFW configuration layer. It exposes
 * the interface's settings as properties and its IPv4 address list, filter and lifetime as
 * methods. Only the friendly name is cached: each getter marshals the whole native record by name
 * through GetNetworkInterfaceInfo. Each setter reads that record, changes one field, writes it all
 * back through SetNetworkInterfaceInfo and raises a property-changed notification, returning early
 * when the value already matches. One constructor attaches to an existing interface by name and
 * loads its filter; the others build a full record in WriteBaseNetworkInterface and create the
 * interface natively.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using RennoLix.RTX64.Utility;
using RennoLix.RTX64.RTFW;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.RTX64.Config
{
    /// <summary>
    /// Represents an RTX64 network interface.
    /// </summary>
    public class NetworkInterface : RTX64Object, IConfigNetworkInterface
    {
        #region native config functions

        /// <summary>
        /// Cached friendly name and the key that GetNetworkInterfaceInfo and
        /// SetNetworkInterfaceInfo pass to the native layer through FriendlyName. Every property
        /// works only after a constructor has set it, and it must match the name the native record
        /// currently has.
        /// </summary>
        private string _friendlyName;

        /// <summary>
        /// Serializes Dispose so that two threads disposing at once run the cleanup only once.
        /// </summary>
        private object _disposeLock = new object();

        /// <summary>
        /// Copies the native record for the interface named by FriendlyName into networkInfo. It
        /// sizes an unmanaged buffer to the managed layout and marshals a fresh record into it. The
        /// native lookup fills the buffer, which is then marshaled back into that same record. The
        /// buffer is freed in the finally block whether the lookup succeeds or throws. Every
        /// property getter and setter starts here, so each property access is at least one full
        /// native round trip.
        /// </summary>
        internal void GetNetworkInterfaceInfo(
            out RTFW_NETWORK_INTERFACE networkInfo)
        {
            IntPtr networkInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RTFW_NETWORK_INTERFACE)));
            try
            {
                RTFW_NETWORK_INTERFACE network = new RTFW_NETWORK_INTERFACE();

                Marshal.StructureToPtr(network, networkInfoPtr, true);

                // The native call reports failure by returning false, and the code then reads the
                // last Win32 error at once and turns it into message text.
                if (!RTFWNativeMethods.RtfwGetNetworkInterfaceByNameW(
                         FriendlyName, networkInfoPtr, 0u))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    String errorMessage = Utility.Utility.ErrorCodeToString((uint) lastError);
                    // Frame 1 of this trace is the caller of this method, so the message names the
                    // accessor that needed the record, such as get_Driver. A read failing inside a
                    // setter names set_ and still says "getting".
                    StackTrace exceptionStackTrace = new StackTrace();

                    using (RTX64Win32Exception exception = new RTX64Win32Exception(
                            "Error getting the property " +
                            exceptionStackTrace.GetFrame(1).GetMethod().Name +
                            " in NetworkInterface.\n\n" + errorMessage, lastError))
                    {
                        throw exception;
                    }
                }

                // Copies the filled buffer back into the record created above, which is then
                // handed to the caller through the out parameter.
                Marshal.PtrToStructure(networkInfoPtr, network);

                networkInfo = network;
            }
            finally
            {
                Marshal.FreeHGlobal(networkInfoPtr);
            }
        }

        /// <summary>
        /// Writes networkInfo over the native record found by the current FriendlyName. Callers
        /// pass a record they first read with GetNetworkInterfaceInfo and then changed, so all the
        /// fields they did not touch go back as they were read. As in the read, the unmanaged
        /// buffer is freed on success and on failure.
        /// </summary>
        internal void SetNetworkInterfaceInfo(
                RTFW_NETWORK_INTERFACE networkInfo)
        {
            IntPtr networkInfoPtr =
                    Marshal.AllocHGlobal(Marshal.SizeOf<RTFW_NETWORK_INTERFACE>());

            try
            {
                Marshal.StructureToPtr(networkInfo, networkInfoPtr, true);

                // The lookup key is FriendlyName, not networkInfo.FriendlyName, which lets the
                // FriendlyName setter rename an interface by writing a record whose name differs
                // from the key.
                if (!RTFWNativeMethods.RtfwModifyNetworkInterfaceW(
                        FriendlyName, networkInfoPtr, 0u))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    String errorMessage = Utility.Utility.ErrorCodeToString((uint)lastError);
                    // As in the read, frame 1 is the calling accessor, so a failed Mtu write is
                    // reported as setting the property set_Mtu.
                    StackTrace exceptionStackTrace = new StackTrace();

                    using (RTX64Win32Exception exception = new RTX64Win32Exception(
                            "Error setting the property " +
                            exceptionStackTrace.GetFrame(1).GetMethod().Name +
                            " in NetworkInterface.\n\n" + errorMessage, lastError))
                    {
                        throw exception;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(networkInfoPtr);
            }
        }

        #endregion

        #region default values

        /// <summary>
        /// Defaults for the trailing optional parameters of WriteBaseNetworkInterface. They convert
        /// implicitly to the UInt32 parameters because they are non-negative constants.
        /// </summary>
        internal const int DEFAULTQUEUE_DEFAULT_VALUE = 0;

        internal const int MAXPACKETSIZE_DEFAULT_VALUE = 1514;

        internal const Boolean FILTERDRIVERENABLED_DEFAULT_VALUE = false;

        /// <summary>
        /// Defaults for numberOfReceiveQueues and numberOfTransmitQueues when a caller of
        /// WriteBaseNetworkInterface omits them.
        /// </summary>
        internal const int NUMBEROFRECEIVEQUEUES_DEFAULT_VALUE = 1;
        internal const int NUMBEROFXMITQUEUES_DEFAULT_VALUE = 1;

        /// <summary>
        /// Defaults for transmitCompleteIdealProc and transmitCompletePriority in
        /// WriteBaseNetworkInterface. The constructors here always pass both explicitly.
        /// </summary>
        internal const int XMITCOMPLETEIDEALPROCESSOR_DEFAULT_VALUE = 0;
        internal const int XMITCOMPLETEPRIORITY_DEFAULT_VALUE = 62;

        internal const String NetworkFilterNameBase = "Filter";

        #endregion

        private const int MaxFriendlyNameLength = 13;

        /// <summary>
        /// True when the device instance identifier equals the fixed identifier compared in the
        /// DeviceInstanceID setter and in WriteBaseNetworkInterface, ignoring case. The constructor
        /// that attaches by name never sets it, so it stays false there.
        /// </summary>
        private bool IsVirtualNic { get; set; }

        #region validating netmasks and IPs

        /// <summary>
        /// RegValueAdditionalNetmasks doubles as the property-changed name raised by the
        /// AdditionalNetmasks setter, and its text equals that property's name.
        /// </summary>
        private const String RegValueAdditionalIPAddrs = "AdditionalIPAddresses";
        private const String RegValueAdditionalNetmasks = "AdditionalNetmasks";

        /// <summary>
        /// Reads this interface's native record and hands it, with the candidate address, to the
        /// native duplicate check. That Boolean is returned as is.
        /// </summary>
        public Boolean CheckForDuplicateIPV4s(string IPV4address, out string InterfaceWithDuplicate)
        {
            // C# requires the out parameter to be assigned before returning. Here it is set to a
            // 260-character string before the native call receives it.
            InterfaceWithDuplicate = new string('c', 260);
            RTFW_NETWORK_INTERFACE networkInterface = new RTFW_NETWORK_INTERFACE();
            this.GetNetworkInterfaceInfo(out networkInterface);
            return RTFWNativeMethods.CheckforDuplicateIPV4Addresses(networkInterface, IPV4address, InterfaceWithDuplicate);
        }

        /// <summary>
        /// Asks the native layer to parse the netmask and throws RTX64Win32Exception carrying the
        /// last Win32 error if it is rejected. The parsed numeric value is discarded and the input
        /// string is returned unchanged, so callers can validate and assign in one expression.
        /// </summary>
        internal static String ValidateNetmask(String netmask)
        {
            UInt32 netmaskValue = 0;

            if (!RTFWNativeMethods.ValidateNetmask(netmask, ref netmaskValue))
            {
                throw new RTX64Win32Exception("Invalid netmask ('" + netmask +
                        "')!", Marshal.GetLastWin32Error());
            }

            return netmask;
        }

        internal static String ValidateIPV4Address(String ipv4Address, bool canBeLoopBack, bool canBeZero)
        {
            //  only admit most basic IPV4 validation 3 dots
            if (ipv4Address.Where(f => f == '.').Count() != 3)
            {
                throw new RTX64Exception("Invalid IPv4 address ('" + ipv4Address + "')!");
            }

            UInt32 addressValue = 0;

            if (!RTFWNativeMethods.ValidateIPv4Address(ipv4Address, canBeLoopBack, canBeZero, ref addressValue))
            {
                throw new RTX64Win32Exception("Invalid IPv4 address ('" +
                        ipv4Address + "')!", Marshal.GetLastWin32Error());
            }

            return ipv4Address;
        }

        #endregion

        #region IConfigNetworkInterface implementation

        /// <summary>
        /// An interface holds at most one filter in Filter. Creating one replaces the reference to
        /// any earlier filter and returns the new one.
        /// </summary>
        public IConfigNetworkFilter CreateNetworkFilter(
                        String driverName, Boolean filterEnabled, UInt32 order)
        {
            Filter = new NetworkFilter(this, driverName, filterEnabled, order);
            return Filter;
        }

        /// <summary>
        /// Only the current filter can be deleted, and its driver name must match with ordinal,
        /// case-sensitive equality; otherwise RTX64InvalidArgumentException names the driverName
        /// parameter. The filter is deleted, then disposed, then the reference is cleared, so
        /// GetAllNetworkFilters returns an empty array afterward.
        /// </summary>
        public void DeleteNetworkFilter(String driverName)
        {
            if (Filter == null || Filter.FilterDriver != driverName)
            {
                throw new RTX64InvalidArgumentException(
                        "Attempt to delete non-existent NetworkFilter '" +
                        driverName + "'!", "driverName");
            }

            Filter.Delete();
            Filter.Dispose();

            Filter = null;
        }

        /// <summary>
        /// Uses the same case-sensitive match as DeleteNetworkFilter. It returns null both when no
        /// filter exists and when the driver name differs.
        /// </summary>
        public IConfigNetworkFilter GetNetworkFilterByDriver(String driverName)
        {
            if (Filter == null) return null;

            if (Filter.FilterDriver == driverName)
                return Filter;

            return null;
        }

        /// <summary>
        /// Returns an empty array or a one-element array, because the interface keeps a single
        /// filter.
        /// </summary>
        public IConfigNetworkFilter[] GetAllNetworkFilters()
        {
            if (Filter == null) return new NetworkFilter[0];

            return new NetworkFilter[] { Filter };
        }

        /// <summary>
        /// Gets or sets the friendly name assigned to the network interface. The value of this property
        /// must be unique on the system.
        /// </summary>
        public String FriendlyName
        {
            // Returns the cached name without a native call, which is what lets
            // GetNetworkInterfaceInfo use FriendlyName as its key without recursion.
            get => _friendlyName;

            // Renames the interface. The record is read under the old name and the new name is
            // written into it. SetNetworkInterfaceInfo runs while FriendlyName still returns the
            // old name, so the native layer finds the record to rename. _friendlyName changes only
            // after that write succeeds; updating it first would look the record up by the new
            // name. A change of letter case alone, such as eth0 to ETH0, counts as equal and
            // returns with no write or notification.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.FriendlyName, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.FriendlyName = value;
                SetNetworkInterfaceInfo(networkInfo);
                _friendlyName = value;
                OnNotifyPropertyChanged(RegValueFriendlyName);
            }
        }

        private const String RegValueFriendlyName = "FriendlyName";
        /// <summary>
        /// Gets or sets the driver (.sys file name) associated with this network interface.  
        /// Valid values include: ndis.sys and ndislvpn.sys (represents the virtual network interface).
        /// </summary>
         public String Driver
        {
            // Like nearly every getter here, reads the full native record and returns one field of
            // it.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Driver;
            }

            // The pattern all string setters share: compare with the stored value ignoring case,
            // return early when equal, otherwise write the whole record back and notify, here with
            // the literal name "Driver".
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.Driver, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.Driver = value;
                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged("Driver");
            }
        }

        private const String RegValueDriver = "Driver";
        /// <summary>
        /// Gets or sets the network interface OEM device instance identifier for the NIC that this
        /// RTX64IP network interface will be associated with.
        /// </summary>
        public String DeviceInstanceID
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.DeviceInstanceID;
            }

            // Once the write succeeds, IsVirtualNic is recomputed from the value the caller
            // passed, not from a fresh read. The notification name comes from
            // RegValueDeviceInstanceID.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.DeviceInstanceID, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.DeviceInstanceID = value;
                SetNetworkInterfaceInfo(networkInfo);

                IsVirtualNic = String.Compare(value,
                                    "root\\RtxMini6_a",
                                    StringComparison.CurrentCultureIgnoreCase) == 0;

                OnNotifyPropertyChanged(RegValueDeviceInstanceID);
            }
        }

        /// <summary>
        /// Gets or sets the IP address that will be used by this network interface.
        /// </summary>
        public String Ipv4Address
        {
            // The primary address is entry 0 of Ipv4Configurations. DeleteIPConfiguration shifts
            // entries down, and AddIPConfiguration fills the first blank entry, so both can change
            // what sits here.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Ipv4Configurations[0].IPv4Address;
            }

            // Replaces only the address in entry 0, leaving its netmask and
            // CountIPv4Configurations as they were.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.Ipv4Configurations[0].IPv4Address, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.Ipv4Configurations[0].IPv4Address = value;
                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged("Ipv4Address");
            }
        }

        /// <summary>
        /// Gets or sets the network address mask for use in conjunction with the IPv4 address 
        /// that is assigned to the network interface.
        /// </summary>
        public String Netmask
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Ipv4Configurations[0].Netmask;
            }

            // Changes only entry 0's netmask and notifies under RegValueNetmask, whose text equals
            // the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.Ipv4Configurations[0].Netmask, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.Ipv4Configurations[0].Netmask = value;

                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged(RegValueNetmask);
            }
        }

        /// <summary>
        /// Gets a string array value containing all additional IPv4 addresses.
        /// </summary>
        /// <remarks>The length of this array will be 11 or fewer items (RennoLix.RTX64.RTFW.RTFW_NETWORK_INTERFACE.MAX_IPV4_CONFIGURATION_ENTRIES -1).
        /// </remarks>
        internal string[] AdditionalIpv4Addresses
        {
            // Returns an array one shorter than Ipv4Configurations, filled from entry 1 onward
            // until the first blank address; later slots stay null. With 12 entries where entries
            // 1 and 2 hold addresses and entry 3 is blank, the result has 11 slots: the first two
            // filled and the other nine null.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();

                GetNetworkInterfaceInfo(out networkInfo);

                String[] additionalAddresses = new String[(networkInfo.Ipv4Configurations.Length - 1)];

                int j = 0;
                for (int i = 1; i < networkInfo.Ipv4Configurations.Length; i++)
                {
                    if (String.IsNullOrWhiteSpace(networkInfo.Ipv4Configurations[i].IPv4Address))
                    {
                        break;
                    }

                    additionalAddresses[j++] = networkInfo.Ipv4Configurations[i].IPv4Address;
                }

                return additionalAddresses;
            }

            // Copies value into entries 1, 2 and onward in order, dropping values past the array's
            // end. Entries beyond the last one copied keep their old addresses. Netmasks and
            // CountIPv4Configurations are not touched, and the notification uses the literal
            // property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                int j = 1;
                foreach (string s in value)
                {
                    if (j >= networkInfo.Ipv4Configurations.Length)
                        break;
                    networkInfo.Ipv4Configurations[j++].IPv4Address = s;
                }

                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged("AdditionalIpv4Addresses");
            }
        }

        /// <summary>
        /// Gets a string array value containing all additional netmasks.
        /// </summary>
        /// <remarks>The length of this array will be 11 or fewer items (RennoLix.RTX64.RTFW.RTFW_NETWORK_INTERFACE.MAX_IPV4_CONFIGURATION_ENTRIES -1).
        /// </remarks>
        internal string[] AdditionalNetmasks
        {
            // Unlike AdditionalIpv4Addresses, this copies every netmask from entry 1 to the end
            // without stopping at a blank. The result therefore holds whatever the unused entries
            // contain.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();

                GetNetworkInterfaceInfo(out networkInfo);

                String[] tempConfigs = new String[networkInfo.Ipv4Configurations.Length - 1];

                int j = 0;
                for (int i = 1; i < networkInfo.Ipv4Configurations.Length; i++)
                {
                    tempConfigs[j++] = networkInfo.Ipv4Configurations[i].Netmask;
                }

                return tempConfigs;
            }

            // Mirrors the AdditionalIpv4Addresses setter for netmasks. Entries from 1 are
            // overwritten in order, extra values are dropped, and the remaining entries keep their
            // old netmasks.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                int j = 1;
                foreach (string s in value)
                {
                    if (j >= networkInfo.Ipv4Configurations.Length)
                        break;
                    networkInfo.Ipv4Configurations[j++].Netmask = s;
                }

                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged(RegValueAdditionalNetmasks);
            }
        }

        /// <summary>
        /// Gets an array of TCP/IP address and netmask values.
        /// </summary>
        public IConfigIPv4Configuration[] IPv4Configurations
        {
            // Builds one IPv4Configuration per entry, each given this interface with the address
            // and netmask text. It starts at entry 0 and stops at the first blank netmask, so an
            // entry holding an address but no netmask ends the list and hides every entry after
            // it.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();

                List<IPv4Configuration> addresses = new List<IPv4Configuration>();

                GetNetworkInterfaceInfo(out networkInfo);

                int i;
                for (i = 0; i < networkInfo.Ipv4Configurations.Length; i++)
                {
                    if (String.IsNullOrWhiteSpace(networkInfo.Ipv4Configurations[i].Netmask))
                    {
                        break;
                    }

                    addresses.Add(new IPv4Configuration(this,
                        networkInfo.Ipv4Configurations[i].IPv4Address,
                        networkInfo.Ipv4Configurations[i].Netmask));
                }

                return addresses.ToArray();
            }
        }

        /// <summary>
        /// Validates the address first, accepting loopback and all-zero values, so a malformed
        /// address throws instead of returning false. It then compares the address as text,
        /// ignoring case, with every entry's address and returns true on the first match.
        /// </summary>
        internal Boolean IPv4ConfigurationExists(String ipv4Address)
        {
            RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
            GetNetworkInterfaceInfo(out networkInfo);

            //validate with 0.0.0.0 and 127.0.0.1 allowed
            String validatedIPAddress = ValidateIPV4Address(ipv4Address, true, true);

            foreach (RTFW_IPV4_CONFIGURATION ipv4Configuration in
                     networkInfo.Ipv4Configurations)
            {
                if (String.Compare(validatedIPAddress,
                        ipv4Configuration.IPv4Address,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return (true);
            }

            return (false);
        }

        /// <summary>
        /// Puts the address and netmask in the first entry with a blank address and increments
        /// CountIPv4Configurations. Steps run in order: capacity check against 12, duplicate check,
        /// then address and netmask validation, so a duplicate is reported before a bad netmask. An
        /// RTX64Win32Exception from the validators passes out unwrapped. Any other exception,
        /// including the capacity and duplicate errors, is wrapped in an RTX64Exception naming the
        /// interface.
        /// </summary>
        public void AddIPConfiguration(String ipv4Address, String netmask)
        {
            RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
            GetNetworkInterfaceInfo(out networkInfo);
                       
            try
            {
                //Checks if the networkInfo has remaining room to hold additional IP address configuration
                if (networkInfo.CountIPv4Configurations >= 12)
                {
                    throw new RTX64Exception("Cannot add any more IPv4 configurations to the interface " + 
                                                    FriendlyName);
                }

                //Checks for duplicate IP addresses
                CheckForDuplicateIPv4s(ipv4Address);

                //Gets the IP address string
                string checkedIpAddr = ValidateIPV4Address(ipv4Address, true, true);

                //Gets the netmask string 
                String checkedNetmask = ValidateNetmask(netmask);

                //create a list out of all the configurations on the IPv4 array
                //and place the new configuration in the first empty entry

                var listConfigs = new List<RTFW_IPV4_CONFIGURATION>(networkInfo.Ipv4Configurations);

                int i = 0;

                RTFW_IPV4_CONFIGURATION temp;

                do
                {
                    temp = listConfigs[i];

                    if (String.IsNullOrWhiteSpace(temp.IPv4Address))
                    {                        
                        listConfigs[i] = new RTFW_IPV4_CONFIGURATION
                        {
                            IPv4Address = checkedIpAddr,
                            Netmask = checkedNetmask
                        };

                        break;
                    }

                    temp = listConfigs[i++];

                } while (!String.IsNullOrWhiteSpace(temp.IPv4Address));

                //transform the new list of configuration with the added configuration into an array structure
                networkInfo.Ipv4Configurations = listConfigs.ToArray();

                //increment the counter of ipv4configurations after insertion
                networkInfo.CountIPv4Configurations++;

                // Nothing in this try block writes to the native record before this single call,
                // so an exception thrown earlier leaves it as it was read.
                SetNetworkInterfaceInfo(networkInfo);
            }                
            catch (RTX64Win32Exception ex)
            {
                // Passed on without the RTX64Exception wrapping that the next catch applies.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new RTX64Exception("Failed to add IPv4 configuration from the interface " +
                                    FriendlyName + ".", ex);
            }
        }

        /// <summary>
        /// Reads the record again and throws RTX64Exception if any entry's address equals
        /// ipv4Address as text, ignoring case. Addresses written differently, such as with leading
        /// zeros, do not count as equal. Returning normally means no match was found.
        /// </summary>
        internal void CheckForDuplicateIPv4s(String ipv4Address)
        {
            RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
            GetNetworkInterfaceInfo(out networkInfo);
            
            foreach (RTFW_IPV4_CONFIGURATION ipv4Configuration in networkInfo.Ipv4Configurations)
            {
                if (String.Compare(ipv4Configuration.IPv4Address, ipv4Address,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    //duplicates found
                    throw new RTX64Exception("This interface already contains an IP configuration for this IPv4.");
                }
            }

            //no duplicates found
            return;
        }

        /// <summary>
        /// Rebuilds the array without every entry whose address matches, ignoring case, so the
        /// written array is shorter than the one read; CountIPv4Configurations drops by one. Later
        /// entries shift down, so deleting entry 0 makes the next entry the address Ipv4Address
        /// returns. The address is not validated. Every failure, including not-found, is rethrown
        /// wrapped in an RTX64Exception naming the interface.
        /// </summary>
        public void DeleteIPConfiguration(String ipv4Address)
        {
            try
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                var listConfigs = new List<RTFW_IPV4_CONFIGURATION>();

                bool found = false;

                foreach (RTFW_IPV4_CONFIGURATION ipv4Configuration in
                            networkInfo.Ipv4Configurations)
                {
                    if (String.Compare(ipv4Configuration.IPv4Address, ipv4Address,
                            StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        found = true;
                    }

                    else
                    {
                        listConfigs.Add(ipv4Configuration);
                    }
                }

                if (!found)
                {
                    throw new RTX64Exception("Could not find IPv4Address to remove from interface");
                }

                networkInfo.Ipv4Configurations = listConfigs.ToArray();
                networkInfo.CountIPv4Configurations--;


                SetNetworkInterfaceInfo(networkInfo);
            }
            catch (Exception ex)
            {
                throw new RTX64Exception("Failed to delete IPv4Configuration from the interface " +
                    FriendlyName + ".", ex);
            }
        }
                    
        /// <summary>
        /// Replaces each entry whose address matches, ignoring case, with the new address and
        /// netmask, keeping its position; CountIPv4Configurations is unchanged. The new values are
        /// validated only inside the loop when a match is found, so an unknown old address with a
        /// bad new one yields the not-found error. All exceptions, RTX64Win32Exception included,
        /// come out wrapped in an RTX64Exception naming the interface.
        /// </summary>
        public void ModifyIPConfiguration(String ipv4Address,
                String modifiedIPv4Address, String modifiedNetmask)
        {
            try
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                var listConfigs = new List<RTFW_IPV4_CONFIGURATION>();

                bool found = false;

                foreach (RTFW_IPV4_CONFIGURATION ipv4Configuration in
                            networkInfo.Ipv4Configurations)
                {
                    if (String.Compare(ipv4Configuration.IPv4Address, ipv4Address,
                            StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        found = true;

                        listConfigs.Add(new RTFW_IPV4_CONFIGURATION { 
                                            IPv4Address = ValidateIPV4Address(modifiedIPv4Address, true, true),
                                            Netmask = ValidateNetmask(modifiedNetmask)
                                        });
                    }

                    else
                    {
                        listConfigs.Add(ipv4Configuration);
                    }
                }

                if (!found)
                {
                    throw new RTX64Exception("Could not find IPv4Address to remove from interface");
                }

                networkInfo.Ipv4Configurations = listConfigs.ToArray();

                SetNetworkInterfaceInfo(networkInfo);
            }
            catch (Exception ex)
            {
                throw new RTX64Exception("Failed to modify IPv4Configuration from the interface " +
                    FriendlyName + ".", ex);
            }
        }

        /// <summary>
        /// Gets or sets the enable state of the network interface.
        /// </summary>
        public Boolean Enabled
        {
            // Read from a fresh native record each time. WriteBaseNetworkInterface always creates
            // interfaces with this set to true.
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                Boolean rv = networkInfo.Enabled;
                return rv;
            }
            // Value-type settings compare with ==, so this setter and the numeric ones below write
            // and notify only on a real change.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.Enabled == value)
                    return;

                networkInfo.Enabled = value;
                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Gets or sets the subsystem/Windows ideal processor to which the NIC's receive interrupt 
        /// DPC should be directed.
        /// </summary>
        public UInt32 ReceiveIdealProcessor
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.ReceiveIdealProcessor;
            }
            // Notifies under RegValueReceiveIdealProcessor, whose text equals the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.ReceiveIdealProcessor == value)
                    return;

                networkInfo.ReceiveIdealProcessor = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueReceiveIdealProcessor);
            }
        }

        private const String RegValueReceiveIdealProcessor = "ReceiveIdealProcessor";

        /// <summary>
        /// Gets or sets the Windows ideal processor for this NIC's hardware interrupt.
        /// </summary>
        public UInt32 InterruptIdealProcessor
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.InterruptIdealProcessor;
            }
            // Notifies under RegValueInterruptIdealProcessor, whose text equals the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.InterruptIdealProcessor == value)
                    return;

                networkInfo.InterruptIdealProcessor = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueInterruptIdealProcessor);
            }
        }

        private const String RegValueInterruptIdealProcessor = "InterruptIdealProcessor";

        /// <summary>
        /// Gets or sets the network address of the default gateway on the network interface.
        /// </summary>
        public String Gateway
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Gateway;
            }
            // Compares ignoring case, like the other string setters, and notifies under
            // RegValueGateway.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.Gateway, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.Gateway = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueGateway);
            }
        }

        private const String RegValueGateway = "Gateway";

        /// <summary>
        /// Gets or sets the PCI bus location of the network interface device.
        /// </summary>
        public String PciBusLocation
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.PciBusLocation;
            }
            // Follows the string-setter pattern: equal values ignoring case cause no write and no
            // notification.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (String.Compare(networkInfo.PciBusLocation, value,
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    return;

                networkInfo.PciBusLocation = value;
                SetNetworkInterfaceInfo(networkInfo);
                OnNotifyPropertyChanged("PciBusLocation");
            }
        }

        /// <summary>
        /// Gets or sets the priority level for the hardware interrupt DPC that manages the network
        /// interface.
        /// </summary>
        public UInt32 InterruptPriority
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.InterruptPriority;
            }
            // Notifies under RegValueInterruptPriority, whose text equals the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.InterruptPriority == value)
                    return;

                networkInfo.InterruptPriority = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueInterruptPriority);
            }
        }

        private const String RegValueInterruptPriority = "InterruptPriority";

        /// <summary>
        /// Gets or sets the maximum transmission unit supported by the network interface.
        /// </summary>
        public UInt32 Mtu
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Mtu;
            }
            // Mtu and MaxPacketSize are separate fields of the record, and setting one leaves the
            // other as it was.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.Mtu == value)
                    return;

                networkInfo.Mtu = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("Mtu");
            }
        }

        /// <summary>
        /// This key configures the link speed setting for the NIC that is to be associated with 
        /// this RTX64 network interface.
        /// </summary>
        public SpeedDuplexType SpeedDuplex
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.SpeedDuplex;
            }
            // Compares the enum values with == and notifies with the property name "SpeedDuplex".
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.SpeedDuplex == value)
                    return;

                networkInfo.SpeedDuplex = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("SpeedDuplex");
            }
        }

        /// <summary>
        /// Gets or sets the link status for the NIC that this network interface will be associated 
        /// with.
        /// </summary>
        public Boolean LinkStatus
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.LinkStatus;
            }
            // Notifies under RegValueLinkStatus, whose text equals the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.LinkStatus == value)
                    return;

                networkInfo.LinkStatus = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueLinkStatus);
            }
        }

        private const String RegValueLinkStatus = "LinkStatus";

        /// <summary>
        /// Gets or sets the IPv6 address assigned to the network interface.
        /// </summary>
        public String Ipv6Address
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Ipv6Address;
            }
            // Unlike the other string setters, this uses == with its ordinal, case-sensitive
            // comparison. Changing only the letter case, such as fe80::1 to FE80::1, still writes
            // the record and raises the notification.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.Ipv6Address == value)
                    return;

                networkInfo.Ipv6Address = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("Ipv6Address");
            }
        }

        /// <summary>
        /// Gets or sets the prefix to be used with the IPv6 address assigned to the network interface.
        /// </summary>
        public UInt32 Ipv6Prefix
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.Ipv6Prefix;
            }
            // Numeric prefix, compared with == and written alone in a full read-write round trip.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.Ipv6Prefix == value)
                    return;

                networkInfo.Ipv6Prefix = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("Ipv6Prefix");
            }
        }

        /// <summary>
        /// Gets or sets the priority level for the DPC that handles servicing receive 
        /// packets from the NIC.
        /// </summary>
        public UInt32 ReceivePriority
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.ReceivePriority;
            }
            // Notifies under RegValueReceivePriority, whose text equals the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.ReceivePriority == value)
                    return;

                networkInfo.ReceivePriority = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged(RegValueReceivePriority);
            }
        }

        private const String RegValueReceivePriority = "ReceivePriority";

        /// <summary>
        /// InterruptType defines the type of interrupt configuration.
        /// </summary>
        public enum InterruptType
        {
            /// <summary>
            /// Undefined.
            /// </summary>
            [Description("Undefined")]
            UNDEFINED = 0,
            /// <summary>
            /// Line-based.
            /// </summary>
            [Description("Line-Based")]
            LINEBASED,
            /// <summary>
            /// Message Signal Interrupt type X (Single Vector).
            /// </summary>
            [Description("MSI-X Single Vector")]
            MSIX,
            /// <summary>
            /// Message Signal Interrupt (Single Vector).
            /// </summary>
            [Description("MSI")]
            MSI,
            /// <summary>
            /// Message Signal Type X (Multi Vector).
            /// </summary>
            [Description("MSI-X Multi Vector")]
            MSIX_MULTI_VECTOR
        }

        /// <summary>
        /// Gets or sets the interrupt type for the NIC that will be mapped to the
        /// RTX64 network interface.
        /// </summary>
        public InterruptType Interrupt
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.InterruptType;
            }
            // Notifies with the property name "Interrupt", while the record field is InterruptType
            // and RegValueInterruptType holds "InterruptType".
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.InterruptType == value)
                    return;

                networkInfo.InterruptType = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("Interrupt");
            }
        }

        private const String RegValueInterruptType = "InterruptType";

        /// <summary>
        /// Gets or sets the number of receive buffers supported by the network interface.
        /// </summary>
        public UInt32 NumReceiveBuffers
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.NumberReceiveBuffers;
            }
            // Notifies as "NumReceiveBuffers", the property name, not the "NumRecvBuffers" text
            // held in RegValueNumReceiveBuffers.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.NumberReceiveBuffers == value)
                    return;

                networkInfo.NumberReceiveBuffers = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("NumReceiveBuffers");
            }
        }

        private const String RegValueNumReceiveBuffers = "NumRecvBuffers";

        /// <summary>
        /// Gets or sets the number of transmit buffers supported by the network interface.
        /// </summary>
        public UInt32 NumTransmitBuffers
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.NumberTransmitBuffers;
            }
            // Notifies as "NumTransmitBuffers", the property name, not the "NumXmitBuffers" text
            // held in RegValueNumTransmitBuffers.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.NumberTransmitBuffers == value)
                    return;

                networkInfo.NumberTransmitBuffers = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("NumTransmitBuffers");
            }
        }
        private const String RegValueNumTransmitBuffers = "NumXmitBuffers";

        /// <summary>
        /// Gets or sets the subsystem/Windows ideal processor to which the NIC's transmit complete DPC should be directed.
        /// </summary>
        public UInt32 TransmitCompleteIdealProcessor
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.TransmitCompleteIdealProcessor;
            }
            // Follows the numeric-setter pattern and notifies with the property name.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.TransmitCompleteIdealProcessor == value)
                    return;

                networkInfo.TransmitCompleteIdealProcessor = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("TransmitCompleteIdealProcessor");
            }
        }

        /// <summary>
        /// Gets or sets the priority level for the DPC that handles completing transmission 
        /// of packets from the NIC.
        /// </summary>
        public UInt32 TransmitCompletePriority
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.TransmitCompletePriority;
            }
            // At creation time WriteBaseNetworkInterface takes this value from its caller; this
            // setter changes it afterward on the live record.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.TransmitCompletePriority == value)
                    return;

                networkInfo.TransmitCompletePriority = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("TransmitCompletePriority");
            }
        }

        /// <summary>
        /// Gets or sets the number of receive queues to use.
        /// </summary>
        public UInt32 NumberReceiveQueues
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.NumberOfRecvQueues;
            }
            // Maps to the record's NumberOfRecvQueues field.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.NumberOfRecvQueues == value)
                    return;

                networkInfo.NumberOfRecvQueues = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("NumberReceiveQueues");
            }
        }

        /// <summary>
        /// Gets or sets the number of transmit queues to use.
        /// </summary>
        public UInt32 NumberTransmitQueues
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.NumberOfXmitQueues;
            }
            // Maps to the record's NumberOfXmitQueues field.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.NumberOfXmitQueues == value)
                    return;

                networkInfo.NumberOfXmitQueues = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("NumberTransmitQueues");
            }
        }

        /// <summary>
        /// Gets or sets the queue to store packets in on the non-RSS/LSO/DPC path when 
        /// there are multiple receive queues.
        /// </summary>
        public UInt32 DefaultReceiveQueue
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.DefaultReceiveQueue;
            }
            // Each setter writes only its own field, so changing NumberReceiveQueues and
            // DefaultReceiveQueue together takes two separate read-write round trips.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.DefaultReceiveQueue == value)
                    return;

                networkInfo.DefaultReceiveQueue = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("DefaultReceiveQueue");
            }
        }

        /// <summary>
        /// Gets or sets the maximum receive/transmit packet size.
        /// </summary>
        public UInt32 MaxPacketSize
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.MaxPacketSize;
            }
            // Written alone, without changing Mtu.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.MaxPacketSize == value)
                    return;

                networkInfo.MaxPacketSize = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("MaxPacketSize");
            }
        }

        /// <summary>
        /// Gets or sets whether or not the network interface supports was configured at 
        /// installation time to support TCP/IP.
        /// </summary>
        public Boolean SupportTCPIP
        {
            get
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);
                return networkInfo.SupportTCPIP;
            }
            // Follows the Boolean-setter pattern: write and notify only when the stored flag
            // differs.
            set
            {
                RTFW_NETWORK_INTERFACE networkInfo = new RTFW_NETWORK_INTERFACE();
                GetNetworkInterfaceInfo(out networkInfo);

                if (networkInfo.SupportTCPIP == value)
                    return;

                networkInfo.SupportTCPIP = value;
                SetNetworkInterfaceInfo(networkInfo);

                OnNotifyPropertyChanged("SupportTCPIP");
            }
        }
        #endregion

        /// <summary>
        /// SpeedDuplexType specifies the NIC speed and duplexity for the network interface.
        /// </summary>
        public enum SpeedDuplexType
        {
            /// <summary>
            /// Auto NEgotiate
            /// </summary>
            [Description("Auto Negotiate")]
            AUTO_NEGOTIATE = 0,
            /// <summary>
            /// 10 mbps, half duplex.
            /// </summary>
            [Description("10 Mbps Half Duplex")]
            FORCE_10_HALF,
            /// <summary>
            /// 10 mbps, full duplex.
            /// </summary>
            [Description("10 Mbps Full Duplex")]
            FORCE_10_FULL,
            /// <summary>
            /// 100 mbps, half duplex.
            /// </summary>
            [Description( "100 Mbps Half Duplex")]
            FORCE_100_HALF,
            /// <summary>
            /// 100 mbps, full duplex.
            /// </summary>
            [Description("100 Mbps Full Duplex")]
            FORCE_100_FULL
        }

        /// <summary>
        /// Attaches to an interface that already exists natively under friendlyname. The name is
        /// cached before any property is read because every native lookup uses it.
        /// </summary>
        internal NetworkInterface(String friendlyname, Network stack)
                        : base("NetworkInterface (" + friendlyname + ")")
        {
            NetworkStack = stack;
            _friendlyName = friendlyname;

            // Reading DeviceInstanceID forces one native lookup, so a name with no native record
            // throws here and the object is never completed. The value itself is discarded, and
            // IsVirtualNic is not set from it.
            String _ignore_ = DeviceInstanceID;

            // Creates the Filter wrapper when the record names a filter driver.
            LoadFilters();
        }

        /// <summary>
        /// Creates a new interface whose only configuration, entry 0, is the given address and
        /// netmask, with auto-negotiated speed and duplex.
        /// </summary>
        internal NetworkInterface(
        String friendlyName,
        String driver,
        Boolean supportTCPIP,
        String ipv4Address,
        String netmask,
        String deviceInstanceID,
        UInt32 receiveIdealProcessor,
        UInt32 interruptIdealProcessor,
        Boolean linkStatus,
        String gateway,
        String pciBusLocation,
        UInt32 interruptPriority,
        UInt32 mtu,
        String ipv6Address,
        UInt32 ipv6Prefix,
        UInt32 receivePriority,
        InterruptType interrupt,
        UInt32 numReceiveBuffers,
        UInt32 numTransmitBuffers,
        UInt32 maxPacketSize,
        UInt32 defaultReceiveQueue,
        UInt32 numberOfReceiveQueues,
        UInt32 numberOfTransmitQueues,
        UInt32 transmitCompletePriority,
        UInt32 transmitCompleteIdealProc,
        String deviceName,
        Network stack)
         : base("NetworkInterface")
        {
            IPv4AddressNetMaskPair[] ipv4Configs = { new IPv4AddressNetMaskPair(ipv4Address, netmask) };

            // Arguments are positional. WriteBaseNetworkInterface takes deviceName and stack
            // before maxPacketSize, an order that differs from this constructor's, so reordering
            // parameters here needs care.
            this.WriteBaseNetworkInterface(friendlyName, driver, supportTCPIP,
                                            ipv4Configs, deviceInstanceID,
                                            receiveIdealProcessor,
                                            interruptIdealProcessor,
                                            linkStatus,
                                            gateway,
                                            pciBusLocation,
                                            interruptPriority,
                                            mtu,
                                            ipv6Address,
                                            ipv6Prefix,
                                            receivePriority,
                                            interrupt,
                                            numReceiveBuffers,
                                            numTransmitBuffers,
                                            deviceName,
                                            stack,
                                            maxPacketSize,
                                            defaultReceiveQueue,
                                            numberOfReceiveQueues,
                                            numberOfTransmitQueues,
                                            transmitCompletePriority,
                                            transmitCompleteIdealProc,
                                            SpeedDuplexType.AUTO_NEGOTIATE);
        }

        /// <summary>
        /// Creates a new interface with several address and netmask pairs, kept in the given order,
        /// and auto-negotiated speed and duplex.
        /// </summary>
        internal NetworkInterface(
                String friendlyName,
                String driver,
                Boolean supportTCPIP,
                IPv4AddressNetMaskPair[] ipv4Configurations,
                String deviceInstanceID,
                UInt32 receiveIdealProcessor,
                UInt32 interruptIdealProcessor,
                Boolean linkStatus,
                String gateway,
                String pciBusLocation,
                UInt32 interruptPriority,
                UInt32 mtu,
                String ipv6Address,
                UInt32 ipv6Prefix,
                UInt32 receivePriority,
                InterruptType interrupt,
                UInt32 numReceiveBuffers,
                UInt32 numTransmitBuffers,
                UInt32 maxPacketSize,
                UInt32 defaultReceiveQueue,
                UInt32 numberOfReceiveQueues,
                UInt32 numberOfTransmitQueues,
                UInt32 transmitCompletePriority,
                UInt32 transmitCompleteIdealProc,
                String deviceName,
                Network stack
                )
            : base("NetworkInterface")
        {
            this.WriteBaseNetworkInterface(friendlyName, driver, supportTCPIP,
                                            ipv4Configurations, deviceInstanceID,
                                            receiveIdealProcessor,
                                            interruptIdealProcessor,
                                            linkStatus,
                                            gateway,
                                            pciBusLocation,
                                            interruptPriority,
                                            mtu,
                                            ipv6Address,
                                            ipv6Prefix,
                                            receivePriority,
                                            interrupt,
                                            numReceiveBuffers,
                                            numTransmitBuffers,
                                            deviceName,
                                            stack,
                                            maxPacketSize,
                                            defaultReceiveQueue,
                                            numberOfReceiveQueues,
                                            numberOfTransmitQueues,
                                            transmitCompletePriority,
                                            transmitCompleteIdealProc,
                                            SpeedDuplexType.AUTO_NEGOTIATE);
        }

        /// <summary>
        /// Same as the constructor above, but the speed and duplex setting comes from the caller.
        /// </summary>
        internal NetworkInterface(
                    String friendlyName,
                    String driver,
                    Boolean supportTCPIP,
                    IPv4AddressNetMaskPair[] ipv4Configurations,
                    SpeedDuplexType speedDuplex,
                    String deviceInstanceID,
                    UInt32 receiveIdealProcessor,
                    UInt32 interruptIdealProcessor,
                    Boolean linkStatus,
                    String gateway,
                    String pciBusLocation,
                    UInt32 interruptPriority,
                    UInt32 mtu,
                    String ipv6Address,
                    UInt32 ipv6Prefix,
                    UInt32 receivePriority,
                    InterruptType interrupt,
                    UInt32 numReceiveBuffers,
                    UInt32 numTransmitBuffers,
                    UInt32 maxPacketSize,
                    UInt32 defaultReceiveQueue,
                    UInt32 numberOfReceiveQueues,
                    UInt32 numberOfTransmitQueues,
                    UInt32 transmitCompletePriority,
                    UInt32 transmitCompleteIdealProc,
                    String deviceName,
                    Network stack
                    )
            : base("NetworkInterface")
        {
            this.WriteBaseNetworkInterface(friendlyName, driver, supportTCPIP,
                                            ipv4Configurations, deviceInstanceID,
                                            receiveIdealProcessor,
                                            interruptIdealProcessor,
                                            linkStatus,
                                            gateway,
                                            pciBusLocation,
                                            interruptPriority,
                                            mtu,
                                            ipv6Address,
                                            ipv6Prefix,
                                            receivePriority,
                                            interrupt,
                                            numReceiveBuffers,
                                            numTransmitBuffers,
                                            deviceName,
                                            stack,
                                            maxPacketSize,
                                            defaultReceiveQueue,
                                            numberOfReceiveQueues,
                                            numberOfTransmitQueues,
                                            transmitCompletePriority,
                                            transmitCompleteIdealProc,
                                            speedDuplex);
        }

        /// <summary>
        /// Fills a new native record from the arguments and creates the interface with
        /// RtfwCreateNetworkInterfaceW. Only after that succeeds does it set IsVirtualNic, the
        /// cached name, NetworkStack and DeviceName. The defaults on the trailing parameters apply
        /// only to callers that omit those arguments.
        /// </summary>
        private void WriteBaseNetworkInterface(
        String friendlyName,
        String driver,
        Boolean supportTCPIP,
        IPv4AddressNetMaskPair[] ipv4Configurations,
        String deviceInstanceID,
        UInt32 receiveIdealProcessor,
        UInt32 interruptIdealProcessor,
        Boolean linkStatus,
        String gateway,
        String pciBusLocation,
        UInt32 interruptPriority,
        UInt32 mtu,
        String ipv6Address,
        UInt32 ipv6Prefix,
        UInt32 receivePriority,
        InterruptType interruptType,
        UInt32 numReceiveBuffers,
        UInt32 numTransmitBuffers,
        String deviceName,
        Network stack,
        UInt32 maxPacketSize = MAXPACKETSIZE_DEFAULT_VALUE,
        UInt32 defaultReceiveQueue = DEFAULTQUEUE_DEFAULT_VALUE,
        UInt32 numberOfReceiveQueues = NUMBEROFRECEIVEQUEUES_DEFAULT_VALUE,
        UInt32 numberOfTransmitQueues = NUMBEROFXMITQUEUES_DEFAULT_VALUE,
        UInt32 transmitCompletePriority = XMITCOMPLETEPRIORITY_DEFAULT_VALUE,
        UInt32 transmitCompleteIdealProc = XMITCOMPLETEIDEALPROCESSOR_DEFAULT_VALUE,
        NetworkInterface.SpeedDuplexType speedDuplex = SpeedDuplexType.AUTO_NEGOTIATE)
        {
            // Starts from a fresh record, so any field not assigned below keeps its default value.
            RTFW_NETWORK_INTERFACE networkInterface = new RTFW_NETWORK_INTERFACE();

            networkInterface.FriendlyName = friendlyName;
            // There is no parameter for this, so every interface created here starts enabled.
            networkInterface.Enabled = true;

            networkInterface.Driver = driver;
            networkInterface.DeviceInstanceID = deviceInstanceID;

            networkInterface.ReceiveIdealProcessor = receiveIdealProcessor;
            networkInterface.InterruptIdealProcessor = interruptIdealProcessor;
            networkInterface.TransmitCompleteIdealProcessor = transmitCompleteIdealProc;

            networkInterface.LinkStatus = linkStatus;

            networkInterface.Gateway = gateway;
            networkInterface.PciBusLocation = pciBusLocation;

            networkInterface.InterruptPriority = interruptPriority;
            networkInterface.Mtu = mtu;
            networkInterface.Ipv6Address = ipv6Address;
            networkInterface.Ipv6Prefix = ipv6Prefix;

            networkInterface.ReceivePriority = receivePriority;
            networkInterface.TransmitCompletePriority = transmitCompletePriority;

            networkInterface.InterruptType = interruptType;

            networkInterface.NumberReceiveBuffers = numReceiveBuffers;
            networkInterface.NumberTransmitBuffers = numTransmitBuffers;

            networkInterface.NumberOfRecvQueues = numberOfReceiveQueues;
            networkInterface.NumberOfXmitQueues = numberOfTransmitQueues;

            networkInterface.DefaultReceiveQueue = defaultReceiveQueue;
            networkInterface.MaxPacketSize = maxPacketSize;

            // Filter stays null on this object, consistent with the empty FilterDriver;
            // LoadFilters is not called on this path.
            networkInterface.FilterDriver = ""; //no filters to begin
            networkInterface.FilterDriverEnabled = false; //no filters to begin

            networkInterface.SupportTCPIP = supportTCPIP;

            networkInterface.SpeedDuplex = speedDuplex;

            // Each pair becomes one entry in the given order, so the first pair is the primary
            // address read by Ipv4Address. The count equals the number of pairs: two pairs give
            // two entries and a count of 2. A null array throws in the foreach before any native
            // call.
            UInt32 count = 0;
            List<RTFW_IPV4_CONFIGURATION> configList = new List<RTFW_IPV4_CONFIGURATION>();
            foreach (IPv4AddressNetMaskPair ipv4Configuration in ipv4Configurations)
            {
                configList.Add(new RTFW_IPV4_CONFIGURATION { IPv4Address = ipv4Configuration.IPv4Address, Netmask = ipv4Configuration.Netmask });
                count++;
            }
            networkInterface.Ipv4Configurations = configList.ToArray();
            networkInterface.CountIPv4Configurations = count;

            /*
             * Create Network Interface
             * */

            IntPtr networkInterfacePtr = Marshal.AllocHGlobal(Marshal.SizeOf<RTFW_NETWORK_INTERFACE>(networkInterface));
            try
            {
                // fDeleteOld is false because the freshly allocated buffer holds no earlier
                // structure whose references would need freeing.
                Marshal.StructureToPtr(networkInterface, networkInterfacePtr, false);

                // On failure the last Win32 error becomes the message text. Unlike the property
                // accessors, this message does not name a calling method.
                if (!RTFWNativeMethods.RtfwCreateNetworkInterfaceW(networkInterfacePtr, 0u))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    String errorMessage = Utility.Utility.ErrorCodeToString((uint)lastError);
                    StackTrace exceptionStackTrace = new StackTrace();

                    using (RTX64Win32Exception exception = new RTX64Win32Exception(
                        "Error creating Network Interface in class NetworkInterface." +
                        "\n\n" + errorMessage, lastError))
                    {
                        throw exception;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(networkInterfacePtr);
            }

            // Applies the same identifier comparison the DeviceInstanceID setter uses, to the
            // record's value.
            IsVirtualNic = String.Compare(networkInterface.DeviceInstanceID,
                            "root\\RtxMini6_a",
                                StringComparison.CurrentCultureIgnoreCase) == 0;

            // Set only after creation succeeded, so from here on FriendlyName and every native
            // lookup use the name the interface was created with.
            _friendlyName = networkInterface.FriendlyName;

            NetworkStack = stack;
            DeviceName = deviceName;
        }

        /// <summary>
        /// Concatenates the stack instance path, DeviceName and a trailing backslash. For a stack
        /// path A\ and device name D it gives A\D\. The attach-by-name constructor never sets
        /// DeviceName, and C# concatenation treats that null as empty, giving A\\. NetworkStack
        /// must be set, which every constructor does.
        /// </summary>
        internal String NetworkInterfaceRegistryKeyPath =>
                NetworkStack.TCPIPStack.StackInstanceRegistryKeyPath + DeviceName + "\\";

        /// <summary>
        /// Reads the record and, when FilterDriver is neither null nor empty, wraps the existing
        /// filter with the two-argument NetworkFilter constructor, unlike CreateNetworkFilter,
        /// which passes enabled state and order. An empty FilterDriver leaves Filter as it was.
        /// </summary>
        internal void LoadFilters()
        {
            GetNetworkInterfaceInfo(out RTFW_NETWORK_INTERFACE _networkInfo);

            if (!String.IsNullOrEmpty(_networkInfo.FilterDriver))
            {
                Filter = new NetworkFilter(this, _networkInfo.FilterDriver);
            }
        }

        /// <summary>
        /// RegValueDeviceInstanceID and RegValueNetmask serve as the property-changed names of
        /// DeviceInstanceID and Netmask; each text equals its property's name.
        /// </summary>
        private const String RegValueDeviceInstanceID = "DeviceInstanceID";
        private const String RegValueIPAddr = "IPAddr";
        private const String RegValueNetmask = "Netmask";
        private const String RegValueEnable = "Enable";
        private const String RegValueLinkStatusPriority = "LinkStatusPriority";
        private const String RegValueLinkStatusIdealProcessor = "LinkStatusIdealProcessor";
        private const String RegValueLocation = "Location";
        private const String RegValueMTU = "MTU";
        private const String RegValueIPv6Addr = "IPv6Addr";
        private const String RegValueIPv6Prefix = "IPv6Prefix";
        /// <summary>
        /// Set by WriteBaseNetworkInterface from deviceName and read by
        /// NetworkInterfaceRegistryKeyPath.
        /// </summary>
        internal string DeviceName { get; set; }

        /// <summary>
        /// Runs once under _disposeLock. The first call clears the Filter reference when disposing
        /// is true, without disposing the filter itself, then runs the base cleanup; later calls do
        /// nothing. The flag is set after base.Dispose returns, so if that throws, a later call
        /// runs the cleanup again.
        /// </summary>
        internal override void Dispose(bool disposing)
        {
            lock (_disposeLock)
            {
                if (!_isDisposed)
                {
                    if (disposing)
                    {
                        Filter = null;
                    }
                    base.Dispose(disposing);
                    _isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Read and written only inside the lock in Dispose.
        /// </summary>
        private bool _isDisposed = false;

        #region Filter

        /// <summary>
        /// The owning network, set by every constructor and read by
        /// NetworkInterfaceRegistryKeyPath.
        /// </summary>
        private Network NetworkStack { get; set; }

        /// <summary>
        /// The single filter of this interface, or null. CreateNetworkFilter and LoadFilters set
        /// it; DeleteNetworkFilter and Dispose clear it.
        /// </summary>
        internal NetworkFilter Filter { get; set; }
        #endregion
    }
}
