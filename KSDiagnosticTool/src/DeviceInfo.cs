/*
 * Builds a per-device snapshot from DeviceDetails: the address, an offline flag, and a
 * ConnectState for each of ports 0 to 3. Each ConnectState holds the expected connection type, the
 * expected address and the current link state. SetBy fills all of these at once and can be called
 * again to refresh the same object; the constructor that takes details simply calls it. The
 * parameterless constructor leaves Details and P0 to P3 null, and ToString copes with that through
 * null-conditional access.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// SetBy never assigns this, so it stays a default ConnectState.
        /// </summary>
        public ConnectState PVirtual { get; } = new ConnectState();

        public DeviceInfo()
        {

        }

        public DeviceInfo(DeviceDetails deviceDetails)
        {
            SetBy(deviceDetails);
        }

        /// <summary>
        /// Reads PortExpectAddresses and PortConnected at portNumber, so both need at least four
        /// entries, because SetBy asks for ports 0 to 3. The expected address is kept only when
        /// some connection is expected; for ConnectType.None it is null.
        /// </summary>
        private ConnectState GetConnectState(int portNumber, DeviceDetails device)
        {
            var connectState = new ConnectState();

            var expectStatus = GetExpectConnection(portNumber, device.PortExpectAddresses, device.GetPort123ExpectConnected);
            var expectAddress = expectStatus == ConnectType.None ? (ushort?)null : device.PortExpectAddresses[portNumber];

            connectState.SetExpectConnection(expectStatus, expectAddress);
            connectState.IsCurrentlyConnected = device.PortConnected[portNumber];

            return connectState;
        }

        public DeviceDetails Details { get; private set; }
        public ushort Address { get; set; }

        public bool IsOffline { get; set; }

        public ConnectState P0 { get; set; }
        public ConnectState P1 { get; set; }
        public ConnectState P2 { get; set; }
        public ConnectState P3 { get; set; }
        
        /// <summary>
        /// A nonzero expected address always means Slave. With address 0, port 0 means PrimaryNic,
        /// while ports 1 to 3 ask the callback and get SecondaryNic or None. Example: port 2 with
        /// address 0 and a callback returning false yields None.
        /// </summary>
        private ConnectType GetExpectConnection(int portNumber, IList<ushort> portExpectAddresses, Func<int, bool> getPort123ExpectConnected)
        {
            if (portNumber == 0)
            {
                if (portExpectAddresses[portNumber] != 0)
                    return ConnectType.Slave;
                else
                    return ConnectType.PrimaryNic;
            }
            else
            {
                if (portExpectAddresses[portNumber] != 0)
                    return ConnectType.Slave;
                else
                    return getPort123ExpectConnected(portNumber) ? ConnectType.SecondaryNic : ConnectType.None;
            }
        }

        public void SetBy(DeviceDetails deviceDetails)
        {
            Details = deviceDetails;
            Address = Details.Address;
            // Counts as offline for ecatUnknown and also for the raw value -1, which is outside
            // the named states.
            IsOffline = Details.State == EthercatState.ecatUnknown || (int)Details.State == -1;
            P0 = GetConnectState(0, Details);
            P1 = GetConnectState(1, Details);
            P2 = GetConnectState(2, Details);
            P3 = GetConnectState(3, Details);
        }

        public override string ToString()
        {
            // P0's expected address is right-aligned to width 4; a null P0 or Details prints as
            // empty text.
            return string.Format("{0} P0 expected: {1,4} {2}", Address, P0?.ExpectAddress, Details?.Name);
        }
    }
}
