using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class Utils
    {
        /// <summary>
        /// Get value from a list and return 'Empty' if the list is null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IEnumerable<T> Get<T>(this IEnumerable<T> list)
        {
            return list ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Check if the target contains the value indepentdent from the case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ContainsIgnoreCase(this string target, string value)
        {
            // Throws on a null target; an empty value always matches.
            return target.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Compare 2 strings indepentdent from the case
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CompareIgnoreCase(this string target, string value)
        {
            return string.Compare(target, value, StringComparison.OrdinalIgnoreCase)==0;
        }

        /// <summary>
        /// Convert a 4 digit unit to reversed hex bytes.
        /// There is no typecast, but in case we need it and dont want complicated code..
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] GetReversedBytes(uint index)
        {
            // Little-endian low two bytes only, e.g. 0x1A00 gives {0x00, 0x1A}; higher bits are
            // dropped.
            return new byte[] { (byte)(index & 0xFF), (byte)((index / 256) & 0xFF) };
        }

        /// <summary>
        /// Nulls are sucking nightmares, especially here with the json output from the IEF that decides to not include a CoE element if there are no CoE parameters.
        /// This moves everything off the class heirachy if it's null to ensure it isn't null.
        /// </summary>
        /// <param name="dev">The device to null check only as a good little extension method.</param>
        public static void CreateMailboxCoeIfNull(this DeviceType dev)
        {
            // Creates only the missing parts; an existing Mailbox or CoE is kept as is.
            if (dev.Mailbox == null)
            {
                dev.Mailbox = new DeviceTypeMailbox();
            }

            if (dev.Mailbox.CoE == null)
            {
                dev.Mailbox.CoE = new CoE();
            }
        }

        /// <summary>
        /// Bit 31 works because 1 &lt;&lt; 31 becomes 0x80000000 when widened for the uint mask;
        /// negative bitNumber is not rejected.
        /// </summary>
        public static bool Bit(this uint value, int bitNumber)
        {
            if (bitNumber > 31)
                throw new ArgumentException("bitNumber should less or equal to 31");
            return ((value & (1 << bitNumber)) != 0);
        }
    }
}
