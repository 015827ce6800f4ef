/*
 * Checks the text forms of IPv4 addresses, netmasks, gateways, IPv6 addresses and PCI locations;
 * each check returns nothing on success and throws ArgumentException otherwise. The three IPv4
 * checks share ParseIpV4, which packs the four octets into one uint with the first octet in the
 * top byte, so each check can test ranges and bit patterns on a single number.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Checks of the network values the interface dialogs and commands take; each throws an
    /// ArgumentException naming the rejected value.
    /// </summary>
    internal static class Validate
    {
        /// <summary>Four dotted decimal octets; not 0.0.0.0, not loopback.</summary>
        internal static void ValidateIpV4Address(string address)
        {
            var value = ParseIpV4(address, "IPv4 address");
            if (value == 0 || (value >> 24) == 127)
            {
                throw new ArgumentException("Invalid IPv4 address ('" + address + "')!");
            }
        }

        /// <summary>A dotted IPv4 mask whose one bits are contiguous from the top, not 0.0.0.0.</summary>
        internal static void ValidateNetMask(string netmask)
        {
            var value = ParseIpV4(netmask, "netmask");
            if (value == 0 || ((~value + 1) & ~value) != 0)
            {
                throw new ArgumentException("Invalid netmask ('" + netmask + "')!");
            }
        }

        /// <summary>A dotted IPv4 address; 0.0.0.0 means no gateway.</summary>
        internal static void ValidateGateway(string gateway)
        {
            var value = ParseIpV4(gateway, "gateway");
            if ((value >> 24) == 127)
            {
                throw new ArgumentException("Invalid gateway ('" + gateway + "')!");
            }
        }

        /// <summary>"Auto" or an IPv6 address.</summary>
        internal static void ValidateIpV6Address(string address)
        {
            IPAddress parsed;
            // A text that parses as IPv4 is still refused by the address family test.
            if (string.Compare(address, "Auto", StringComparison.CurrentCultureIgnoreCase) != 0 &&
                !(IPAddress.TryParse(address ?? string.Empty, out parsed) && parsed.AddressFamily == AddressFamily.InterNetworkV6))
            {
                throw new ArgumentException("Invalid IPv6 address ('" + address + "')!");
            }
        }

        /// <summary>"bus;device;function" with bus 0-255, device 0-31, function 0-7.</summary>
        internal static void ValidatePciLocation(string location)
        {
            var parts = (location ?? string.Empty).Split(';');
            uint bus = 0, device = 0, function = 0;
            // With NumberStyles.None, signs and spaces fail the parse. For example, "0;31;7"
            // passes and "0;32;0" fails on the device.
            if (parts.Length != 3 ||
                !uint.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out bus) || bus > 255 ||
                !uint.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out device) || device > 31 ||
                !uint.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out function) || function > 7)
            {
                throw new ArgumentException("Invalid PCI bus location ('" + location + "'): expected bus;device;function.");
            }
        }

        static uint ParseIpV4(string text, string what)
        {
            var octets = (text ?? string.Empty).Split('.');
            byte octet = 0;
            // Byte parsing with NumberStyles.None refuses signs, spaces and values above 255, so
            // "256" fails.
            if (octets.Length != 4 || octets.Any(o => !byte.TryParse(o, NumberStyles.None, CultureInfo.InvariantCulture, out octet)))
            {
                throw new ArgumentException("Invalid " + what + " ('" + text + "')!");
            }
            return octets.Aggregate(0u, (value, o) => (value << 8) | byte.Parse(o, CultureInfo.InvariantCulture));
        }
    }
}
