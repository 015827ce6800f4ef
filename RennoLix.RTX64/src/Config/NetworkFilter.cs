using System;
using RennoLix.RTX64.RTFW;

namespace RennoLix.RTX64.Config
{
	/// <summary>
/// Represents a real-time network filter instance added to a network interface.
/// NOTE: there is currently at most ONE of these per interface.    The Microsoft
/// QoS driver is always order 0.    You cannot set the order number at this
/// time, and if we add the ability to specify that RTX64 filter will be order 0.
/// </summary>
    public class NetworkFilter : RTX64Object, IConfigNetworkFilter
    {
        bool _isDisposed;
        uint? _FilterOrder;
        private object _disposeLock = new object();

        /// <summary>
        /// RTX dynamically generates a registry key name for this NetworkFilter.
        /// </summary>
        /// <param name="tcpIPNetworkInterface">The NetworkInterface that the NetworkFilter is attached to.</param>
        /// <param name="RegistryKeyName">The registry key name for this NetworkFilter.</param>
        internal NetworkFilter(NetworkInterface tcpIPNetworkInterface, string RegistryKeyName)
            : base("NetworkFilter")
        {
            NetworkInterface = tcpIPNetworkInterface;
            // This constructor does not touch the driver name or the enabled state; it only fixes
            // the order at 0.
            _FilterOrder = 0;
        }

        /// <summary>
        /// This is called during NetworkInterface initialization only.
        /// </summary>
        /// <param name="tcpIPNetworkInterface">The NetworkInterface that the NetworkFilter is attached to.</param>
        /// <param name="filterDriver">The name of the driver that is filtering the interface.</param>
        /// <param name="filterEnabled">True if the driver is enabled.</param>
        /// <param name="order">The order number of the driver, always 0 at this time.</param>
        internal NetworkFilter(NetworkInterface tcpIPNetworkInterface, string filterDriver, bool filterEnabled, uint order)
            : base("NetworkFilter")
        {       
            // Only order 0 is accepted, so every instance reports order 0 and the getter's Value
            // on _FilterOrder never meets null.
            if (order != 0)
            {
                // The RTX APIs only support 0 at this time.
                throw new RTX64InvalidArgumentException("Attempt to create NetworkFilter object with order != 0.");
            }
            NetworkInterface = tcpIPNetworkInterface;
            _FilterOrder = order;
            // Setting the filter driver name and state invoke the underlying
            // RTX APIs to affect real-time and non-real-time setting.
            FilterDriver = filterDriver;
            FilterEnabled = filterEnabled;
        }

        internal void Delete()
        {
            // Delete reads the whole interface record first and writes it back, so every field
            // other than the driver name and flag is kept.
            RTFW_NETWORK_INTERFACE info = new RTFW_NETWORK_INTERFACE();
            NetworkInterface.GetNetworkInterfaceInfo(out info);
            // Removal is expressed as a disabled filter with an empty driver name; no separate
            // removal call is made.
            info.FilterDriverEnabled = false;
            info.FilterDriver = string.Empty;
            NetworkInterface.SetNetworkInterfaceInfo(info);
            // The "Delete" notification is raised after the write, even when the interface had no
            // driver set.
            OnNotifyPropertyChanged("Delete");
        }

        /// <summary>
        /// The NetworkInterface to which this NetworkFilter is attached.
        /// </summary>
        internal NetworkInterface NetworkInterface
        {
            get; 
            private set;
        }
        #region Implementation

        /// <summary>
        /// Finalizer
        /// </summary>
        ~NetworkFilter()
        {
            Dispose(false);
        }
        /// <summary>
        /// Safe dispose
        /// </summary>
        internal override void Dispose(bool disposing)
        {
            // The lock and flag make disposal run once, whether it comes from an explicit Dispose
            // or from the finalizer.
            lock (_disposeLock)
            {
                if (!_isDisposed)
                {
                    base.Dispose(disposing);
                    _isDisposed = true;
                }
            }
        }

        /// <summary>
        /// <inherit/>
        /// </summary>
        public string FilterDriver
        {
            get
            {
                // Each read fetches the interface record again, so the value reflects the
                // interface's current state rather than a cached copy.
                RTFW_NETWORK_INTERFACE info = new RTFW_NETWORK_INTERFACE();
                NetworkInterface.GetNetworkInterfaceInfo(out info);
                return info.FilterDriver;
            }
            set
            {
                // Confirm we aren't going to the same place we already think we are.
                // We won't call the driver, but we will allow it to fire this event
                // on our local object out of trueness to the state of the network interface
                RTFW_NETWORK_INTERFACE info = new RTFW_NETWORK_INTERFACE();
                NetworkInterface.GetNetworkInterfaceInfo(out info);
                // Driver names that differ only in case under the current culture count as equal,
                // so no write is made and no change event is raised.
                if (string.Compare(info.FilterDriver, value, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return;
                }
                info.FilterDriver = value;
                NetworkInterface.SetNetworkInterfaceInfo(info);
                // The interface is pointed at this object only when the name really changes; an
                // unchanged name leaves NetworkInterface.Filter as it was.
                NetworkInterface.Filter = this;
                OnNotifyPropertyChanged("FilterDriver");
            }
        }

        /// <summary>
        /// <inherit/>
        /// </summary>
        public bool FilterEnabled
        {
            get
            {
                RTFW_NETWORK_INTERFACE info = new RTFW_NETWORK_INTERFACE();
                NetworkInterface.GetNetworkInterfaceInfo(out info);
                return info.FilterDriverEnabled;
            }
            set
            {
                // Confirm we aren't going to the same place we already think we are.
                // We won't call the driver, but we will allow it to fire this event
                // on our local object out of trueness to the state of the network interface
                RTFW_NETWORK_INTERFACE info = new RTFW_NETWORK_INTERFACE();
                NetworkInterface.GetNetworkInterfaceInfo(out info);
                // An equal value returns early, so no write is made and no change event is raised.
                if (info.FilterDriverEnabled == value)
                {
                    return;
                }
                info.FilterDriverEnabled = value;
                NetworkInterface.SetNetworkInterfaceInfo(info);
                OnNotifyPropertyChanged("FilterEnabled");
            }
        }
        /// <summary>
        /// <inherit/>
        /// </summary>
        public uint FilterOrder
        {
            get
            {
                // Since there is only one real-time filter at the moment then return our local copy of the
                // filter order number!
                return _FilterOrder.Value;
            }
            // Any assignment throws, including an assignment of the current value 0.
            set
            {
                // There are currently no RTX APIs to set the network filter at a specific order yet.
                // So until we get one we will just throw an exception.
                //
                // Another possibilty is to attempt to remove and re-add at a specific point in the order,
                // there was not an identified need at the time of coding to change the order point.
                throw new RTX64Exception("Cannot (yet) change the order of a filter!");
            }
        }
        #endregion
    }
}
