/*
 * Describes what one device port is expected to be wired to (a slave address, a NIC or nothing)
 * and whether that link is up right now. Slave targets carry the peer's fixed address, NIC targets
 * carry the master's address and other types carry none. Tree building can rewire a port later
 * through SetExpectConnection.
 */
using System;

namespace DiagnosticTool
{
    public class ConnectState
    {
        public ConnectState()
        {
        }

        public ConnectState(ushort expectSlaveAddress, bool isCurrentlyConnected = true)
        {
            // Address 0 is MasterNode.MASTER_ADDRESS, so a slave target may not use it.
            if (expectSlaveAddress == 0)
            {
                throw new ArgumentException();
            }

            ExpectConnection = ConnectType.Slave;
            ExpectAddress = expectSlaveAddress;
            IsCurrentlyConnected = isCurrentlyConnected;
        }

        public ConnectState(ConnectType expectConnection, bool isCurrentlyConnected = true)
        {
            ExpectConnection = expectConnection;

            // Any type not listed here, such as ConnectType.None, leaves ExpectAddress null.
            switch (expectConnection)
            {
                case ConnectType.Slave:
                    ExpectAddress = 1001;
                    break;
                case ConnectType.PrimaryNic:
                case ConnectType.SecondaryNic:
                    // Port wiring to a NIC uses the master's address, 0.
                    ExpectAddress = MasterNode.MASTER_ADDRESS;
                    break;
            }

            IsCurrentlyConnected = isCurrentlyConnected;
        }

        public ConnectType ExpectConnection { get; private set; }
        public ushort? ExpectAddress { get; private set; }

        public void SetExpectConnection(ConnectType expectConnection, ushort? expectAddress)
        {
            ExpectConnection = expectConnection;
            ExpectAddress = expectAddress;
        }

        public bool IsCurrentlyConnected { get; set; }

        /// <summary>
        /// True for every type except None, whether or not the link is currently up.
        /// </summary>
        public bool ExpectConnected => ExpectConnection != ConnectType.None;

        public override string ToString()
        {
            // NIC and None ports print their type name; slave ports print the expected peer
            // address instead.
            if (ExpectConnection != ConnectType.Slave)
            {
                return ExpectConnection.ToString();
            }

            return ExpectAddress.ToString();
        }
    }
}
