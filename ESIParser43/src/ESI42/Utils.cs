/*
 * Small extension helpers used by the parser: null-safe enumeration, ordinal case-insensitive
 * string matching, PDO and mailbox checks, byte splitting, and bit tests on a uint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
    public static class Utils
    {
        internal static IEnumerable<T> Get<T>(this IEnumerable<T> list)
        {
            // A null list yields an empty sequence, so LINQ chains can run over lists that were
            // never set.
            return list ?? Enumerable.Empty<T>();
        }

        public static bool ContainsIgnoreCase(this string target, string value)
        {
            return target.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool CompareIgnoreCase(this string target, string value)
        {
            return string.Compare(target, value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static byte[] GetReversedBytes(uint index)
        {
            // Returns the low byte, then the next byte, and drops any higher bits. For example,
            // 0x1A00 gives {0x00, 0x1A}.
            return new[] { (byte)(index & 0xff), (byte)((index / (1 << 8)) & 0xff) };
        }

        public static bool WithSyncManager(this KSPdoType pdo)
        {
            // A negative Sm means the PDO is not assigned to a sync manager.
            return pdo.Sm >= 0;
        }

        public static void CreateMailboxCoeIfNull(this KSDeviceType dev)
        {
            // Existing objects are kept, so callers can write CoE settings without null checks.
            if (dev.Mailbox == null) {
                dev.Mailbox = new DeviceTypeMailbox();
            }

            if (dev.Mailbox.CoE == null) {
                dev.Mailbox.CoE = new CoE();
            }
        }
        
        public static bool Bit(this uint value, int bitNumber)
        {
            if (bitNumber > 31) {
                throw new ArgumentException("bitNumber should less or equal to 31");
            }

            // Tests a single bit, counting from bit 0. For example, value 5 with bitNumber 2
            // returns true.
            return (value & (1 << bitNumber)) != 0;
        }
    }
}
