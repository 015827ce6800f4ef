/*
 * Test helper that builds NSubstitute fakes of IDeviceInfo. The four-port Build sets the address,
 * the port states, the offline flag and fixed details. The shorter overloads pass null for the
 * ports they omit, and those ports become default unconnected ports whose current-connection flag
 * follows online.
 */
using RennoLix.KINGSTAR.Base;
using NSubstitute;

namespace DiagnosticTool.Test
{
    /// <summary>
    /// Create IDeviceInfo using NSubstitute
    /// </summary>
    public class DeviceInfoBuilder
    {
        /// <summary>
        /// Build device based on the given information
        /// </summary>
        public static IDeviceInfo Build(
            ushort address,
            ConnectState port0,
            ConnectState port1,
            ConnectState port2,
            ConnectState port3,
            bool online = true)
        {
            var deviceInfo = Substitute.For<IDeviceInfo>();
            deviceInfo.Address.Returns(address);
            // A null port becomes a ConnectType.None state with IsCurrentlyConnected equal to
            // online, while passed ports are kept unchanged. Example: Build(5, p, online: false)
            // leaves P0 as p and marks P1 to P3 as not currently connected.
            deviceInfo.P0.Returns(port0 ?? new ConnectState(ConnectType.None, true) { IsCurrentlyConnected = online });
            deviceInfo.P1.Returns(port1 ?? new ConnectState(ConnectType.None, true) { IsCurrentlyConnected = online });
            deviceInfo.P2.Returns(port2 ?? new ConnectState(ConnectType.None, true) { IsCurrentlyConnected = online });
            deviceInfo.P3.Returns(port3 ?? new ConnectState(ConnectType.None, true) { IsCurrentlyConnected = online });
            // PVirtual is always a fresh parameterless ConnectState, whatever online is.
            deviceInfo.PVirtual.Returns(new ConnectState());
            // IsOffline is the inverse of online, so a device built with default arguments reports
            // online.
            deviceInfo.IsOffline.Returns(!online);
            // Returns hands back this same details instance on every read. The name comes from the
            // address, so address 3 gives "Device of 3". The state is OP when online and Unknown
            // otherwise, and all four counters are 10, so every fake carries nonzero error values.
            deviceInfo.Details.Returns(new DeviceDetails
            {
                Address = address,
                Name = $"Device of {address}",
                State = online ? EthercatState.ecatOP : EthercatState.ecatUnknown,
                WorkingCounterError = 10,
                AbnormalStateChange = 10,
                SlaveNotPresent = 10,
                AlStatusCode = 10
            });

            return deviceInfo;
        }

        public static IDeviceInfo Build(
            ushort address,
            ConnectState port0,
            bool online = true)
        {
            // Ports 1 to 3 are passed as null, so they get the default unconnected states above.
            return Build(address, port0, null, null, null, online);
        }

        public static IDeviceInfo Build(
            ushort address,
            ConnectState port0,
            ConnectState port1,
            bool online = true)
        {
            return Build(address, port0, port1, null, null, online);
        }

        public static IDeviceInfo Build(
            ushort address,
            ConnectState port0,
            ConnectState port1,
            ConnectState port2,
            bool online = true)
        {
            return Build(address, port0, port1, port2, null, online);
        }
    }
}
