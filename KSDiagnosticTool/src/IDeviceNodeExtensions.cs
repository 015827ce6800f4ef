/*
 * Reads the wiring a device declares through its Info port states, so callers never hold traversal
 * state of their own. GetConnectStateForPort maps a port number to one of the Info slots.
 * GetPortNumberForAddress uses it to find which local port links to a given peer address, in the
 * downstream or upstream direction. The master only ever answers with port 1 or the virtual port
 * for downstream links and port 2 for upstream links. A slave picks among ports 1–3 and the
 * virtual port by fixed preferences.
 */
using System;
using System.Linq;

namespace DiagnosticTool
{
    /// <summary>
    /// Do not add member or member properties/fields
    /// Do all graph traversal on this inteface object 
    /// </summary>
    public static class IDeviceNodeExtensions
    {
        public static PortNode GetPortNode(this IDeviceNode device, int portNumber)
        {
            // Returns null when the device has no port child with that number.
            var result = device.PortChildren.FirstOrDefault(a => a.PortNumber == portNumber);
            return result;
        }

        public static ConnectState GetConnectStateForPort(this IDeviceNode device, int portNumber)
        {
            // Only ports 0–3 and PortNode.VIRTUAL_PORT have a slot in Info; any other number
            // throws.
            switch (portNumber)
            {
                case 0:
                    return device.Info.P0;
                case 1:
                    return device.Info.P1;
                case 2:
                    return device.Info.P2;
                case 3:
                    return device.Info.P3;
                case PortNode.VIRTUAL_PORT:
                    return device.Info.PVirtual;
                default:
                    throw new NotSupportedException();
            }
        }

        public static int? GetPortNumberForAddress(this IDeviceNode device, ushort address, bool isDownstreamPort)
        {
            // Port 0 is never searched. The query is lazy, so each Contains or Count below
            // re-reads the four port states.
            var allPortNumbersConnectToAddress = new[] { 1, 2, 3, PortNode.VIRTUAL_PORT }
            .Where(port => GetConnectStateForPort(device, port).ExpectAddress == address);

            // On the master, port 1 and the virtual port hold the primary-side links and port 2
            // holds the secondary NIC link. For example, a downstream query whose address matches
            // both port 1 and the virtual port returns 1.
            if (device.IsMasterNode)
            {
                if (isDownstreamPort)
                {
                    if (allPortNumbersConnectToAddress.Contains(1))
                    {
                        return 1;
                    }
                    else if (allPortNumbersConnectToAddress.Contains(PortNode.VIRTUAL_PORT))
                    {
                        return PortNode.VIRTUAL_PORT;
                    }
                    else
                    {
                        return null;
                    }
                }
                else //!isDownstreamPort
                {
                    if (allPortNumbersConnectToAddress.Contains(2))
                    {
                        return 2;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else //!device.IsMasterNode
            {
                // A virtual port must be the sole match. If it is, First() is the virtual port
                // itself, and any extra match throws.
                if (allPortNumbersConnectToAddress.Contains(PortNode.VIRTUAL_PORT))
                {
                    if (allPortNumbersConnectToAddress.Count() > 1)
                    {
                        throw new Exception("Virtual port should only be added when no other ports connected to the address");
                    }
                    else
                    {
                        return allPortNumbersConnectToAddress.First();
                    }
                }

                if (allPortNumbersConnectToAddress.Count() == 0)
                {
                    return null;
                }
                else if (allPortNumbersConnectToAddress.Count() == 1)
                {
                    return allPortNumbersConnectToAddress.First();
                }
                else
                {
                    // At this point only ports 1–3 can match, so more than two matches means all
                    // three point at the same address.
                    if (allPortNumbersConnectToAddress.Count() > 2)
                    {
                        throw new NotSupportedException($"Error! All port 1, 2, 3 of {device.Address} are connected to {address}");
                    }
                    else //2 
                    {
                        // With two matches, downstream prefers 3 over 1 and upstream prefers 2
                        // over 1. For example, matches {1, 3} give 3 downstream and 1 upstream,
                        // and matches {1, 2} give 1 downstream and 2 upstream.
                        if (isDownstreamPort)
                        {
                            if (allPortNumbersConnectToAddress.Contains(3))
                            {
                                return 3;
                            }
                            else if (allPortNumbersConnectToAddress.Contains(1))
                            {
                                return 1;
                            }
                        }
                        else //Upstream
                        {
                            if (allPortNumbersConnectToAddress.Contains(2))
                            {
                                return 2;
                            }
                            else if (allPortNumbersConnectToAddress.Contains(1))
                            {
                                return 1;
                            }
                        }
                    }
                }
            }

            // Every pair of ports from 1–3 is handled above, so this only gives the method a final
            // exit.
            throw new Exception();
        }
    }
}
