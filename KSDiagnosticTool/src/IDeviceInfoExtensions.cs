/*
 * Extension helpers on IDeviceInfo that classify a device by which of its ports expect a
 * connection, and that give indexed or enumerated access to its port states.
 */
using System;
using System.Collections.Generic;

namespace DiagnosticTool
{
    public static class IDeviceInfoExtensions
    {
        /// <summary>
        /// True only when neither port 2 nor port 3 expects a connection and the address is not 0.
        /// Throws NullReferenceException if P2 or P3 is null.
        /// </summary>
        public static bool IsP0P1Type(this IDeviceInfo device)
        {
            return device.P2.ExpectConnected == false
                && device.P3.ExpectConnected == false
                && device.Address != 0;
        }


        public static bool IsDeviceExpectWithPortNodes(this IDeviceInfo device)
        {
            return IsP0P1Type(device) == false;
        }

        /// <summary>
        /// Yields ports 1 to 3 with their numbers; port 0 is left out.
        /// </summary>
        public static IEnumerable<PortData> Port123(this IDeviceInfo device)
        {
            return new[]
            {
                new PortData(){ Port = 1, State = device.P1},
                new PortData(){ Port = 2, State = device.P2},
                new PortData(){ Port = 3, State = device.P3}
            };
        }

        /// <summary>
        /// Maps 0 to 3 onto P0 to P3; any other number throws NotSupportedException.
        /// </summary>
        public static ConnectState GetPort(this IDeviceInfo device, int portNumber)
        {
            switch (portNumber)
            {
                case 0:
                    return device.P0;
                case 1:
                    return device.P1;
                case 2:
                    return device.P2;
                case 3:
                    return device.P3;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
