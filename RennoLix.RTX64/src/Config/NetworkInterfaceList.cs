using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.RTX64.RTFW;


namespace RennoLix.RTX64.Config
{
    /// <summary>
    /// Keeps NetworkInterface objects in a list guarded by NetworkInterfaceListLock. Lookups by
    /// friendly name ignore case, and sorting is by Name.
    /// </summary>
    class NetworkInterfaceList : RTX64Object
    {
        private Network rtxNetwork;
        bool _isDisposed = false;
        /// <summary>
        /// a collection of all the rtxNetworkInterface objects that exist.
        /// </summary>
        List<NetworkInterface> NetworkInterfaces = new List<NetworkInterface>();
        /// <summary>
        /// Dispose sets this field to null, so any locking member called after disposal will throw
        /// because it locks on null.
        /// </summary>
        LockObject NetworkInterfaceListLock = new LockObject();

        /// <summary>
        /// This is a separate plain object so that Dispose can serialize itself without relying on
        /// NetworkInterfaceListLock, which it disposes and clears.
        /// </summary>
        object _disposeLock = new object();

        /// <summary>
        /// Constructor.  This constructor is used when we do not know the friendly name of the NetworkInterface.
        /// </summary>
        public NetworkInterfaceList(Network rtxNetwork)
            : base("NetworkInterfaceList")
        {
            this.rtxNetwork = rtxNetwork;
        }

        /// <summary>
        /// The finalizer passes false, so the member interfaces and the list lock are left alone
        /// and only the base cleanup runs.
        /// </summary>
        ~NetworkInterfaceList()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Constructor.  This constructor is used when we do know the friendly name of the NetworkInterface.
        /// </summary>
        public NetworkInterfaceList(Network rtxNetwork, string name)
            : base(name)
        {
            this.rtxNetwork = rtxNetwork;
        }

        /// <summary>
        /// Delete a NetworkInterface via a friendly name.
        /// </summary>
        public bool DeleteNetworkInterface(string name)
        {
            // Null and empty names are both rejected before any lookup.
            if (string.IsNullOrEmpty(name))
            {
                throw new RTX64InvalidArgumentException("NetworkInterfaceList.DeleteNetworkInterface(): parameter is null!", "name");
            }

            // The lookup ignores case, so "Rtnd00" finds "rtnd00".
            NetworkInterface t = this[name];
            if (t == null)
            {
                throw new RTX64InvalidArgumentException("NetworkInterfaceList.DeleteNetworkInterface(): interface '" + name + "' not found!", "name");
            }

            return DeleteNetworkInterface(t);
        }

        /// <summary>
        /// delete a NetworkInterface from a (RTX64) collection of NetworkInterfaces.  It will 
        /// also delete the NetworkInterface from the Windows Registry.
        /// </summary>
        public bool DeleteNetworkInterface(NetworkInterface rtxNetworkInterface)
        {
            // The result is the native delete's.
            bool status = false;
            if (rtxNetworkInterface == null)
            {
                throw new RTX64InvalidArgumentException("NetworkInterfaceList.Remove null member", "rtxNetworkInterface");
            }
            // The native registry delete and the removal from NetworkInterfaces run under the lock.
            lock (NetworkInterfaceListLock)
            {
                status = RTFWNativeMethods.RtfwDeleteNetworkInterfaceW(rtxNetworkInterface.FriendlyName, 0);
                this.NetworkInterfaces.Remove(rtxNetworkInterface);
            }
            // The interface is disposed once it is no longer held in NetworkInterfaces.
            rtxNetworkInterface.Dispose();

            // This clears only the local parameter and has no effect on the caller's reference.
            rtxNetworkInterface = null;


            return status;

        }

        /// <summary>
        /// Property to get the number of NetworkInterface objects in this collection.
        /// </summary>
        public int Count
        {
            // This read is not taken under NetworkInterfaceListLock.
            get { return NetworkInterfaces.Count; }
        }

        /// <summary>
        /// Property to retrive the NetworkInterface object from this collection via the friendly name.
        /// </summary>
        public NetworkInterface this[string friendlyName]
        {
            get
            {
                if (string.IsNullOrEmpty(friendlyName))
                {
                    throw new RTX64InvalidArgumentException("NetworkInterfaceList cannot be indexed by a null string", "friendlyName");
                }
                lock (NetworkInterfaceListLock)
                {
                    // This is a linear scan that returns the first case-insensitive match, so any
                    // later entry with the same name is never returned.
                    for (int i = 0; i < this.NetworkInterfaces.Count; i++)
                    {
                        if (
                                String.Compare(friendlyName, NetworkInterfaces[i].FriendlyName, true) == 0
                            )
                        {
                            return NetworkInterfaces[i];
                        }
                    }
                }
                // A missing name gives null rather than an exception.
                return null;
            }
        }

        /// <summary>
        /// add a NetworkInterface object to this collection.
        /// </summary>
        public void Add(NetworkInterface rtxNetworkInterface)
        {
            if (rtxNetworkInterface == null)
            {
                throw new RTX64InvalidArgumentException("NetworkInterfaceList.Add null member", "rtxNetworkInterface");
            }
            lock (NetworkInterfaceListLock)
            {
                // Duplicate entries are not checked for, so the same object or the same name can
                // be added twice.
                this.NetworkInterfaces.Add(rtxNetworkInterface);
            }
        }

        /// <summary>
        /// the NetworkInterface objects are sorted based upon the driver name. (The name of the NetworkInterface object is,
        /// by default, the name of the driver on which this NetworkInterface is defined.)
        /// </summary>
        public void Sort()
        {
            lock (NetworkInterfaceListLock)
            {
                // Sorting compares Name, not FriendlyName, and uses culture-sensitive,
                // case-sensitive string.Compare.
                this.NetworkInterfaces.Sort(NetworkInterfaceCompare);
            }
        }

        /// <summary>
        /// Return the collection of NetworkInterface objects from this collection as an Array.  If this collection
        /// is empty, the return value will be an empty array.
        /// </summary>
        public NetworkInterface[] ToArray()
        {
            // The copy is taken without holding the list lock.
            return NetworkInterfaces.ToArray();
        }

        /// <summary>
        /// Dispose of this collection of NetworkInterface objects.
        /// </summary>
        internal override void Dispose(bool disposing)
        {
            lock (_disposeLock)
            {
                if (!_isDisposed)
                {
                    if (disposing)
                    {
                        // Each interface is disposed and then removed from the front until the
                        // list is empty, so the collection owns and disposes its members.
                        while (this.NetworkInterfaces.Count > 0)
                        {
                            this.NetworkInterfaces[0].Dispose();
                            this.NetworkInterfaces.RemoveAt(0);
                        }
                        // This null check keeps a repeated disposal path from dereferencing a lock
                        // that was already cleared.
                        if (NetworkInterfaceListLock != null)
                        {
                            this.NetworkInterfaceListLock.Dispose();
                            this.NetworkInterfaceListLock = null;
                        }

                    }

                    base.Dispose(disposing);

                    // The flag is set after the base Dispose, so if the base throws, a later
                    // Dispose call retries.
                    _isDisposed = true;
                }
            }
        }

        /// <summary>
        /// helper method to allow sorting of NetworkInterface objects.
        /// </summary>
        int NetworkInterfaceCompare(NetworkInterface a, NetworkInterface b)
        {
            // string.Compare orders a null Name before any non-null Name, so null names do not
            // throw here.
            return string.Compare(a.Name, b.Name);
        }
    }

    /// <summary>
    /// Represent the IP and netmask on an IPv4 address
    /// </summary>
    public struct IPv4AddressNetMaskPair
    {
        /// <summary>
        /// IP address of this IP address/netmask pair (public field)
        /// </summary>
        public readonly string IPv4Address;

        /// <summary>
        /// Netmask of this IP address/netmask pair (public field)
        /// </summary>
        public readonly string Netmask;

        /// <summary>
        /// constructor for IPv4AddressNetMaskPair
        /// </summary>
        public IPv4AddressNetMaskPair(string ipv4Address, string netmask)
        {
            IPv4Address = ipv4Address;
            Netmask = netmask;
        }
    }
}
