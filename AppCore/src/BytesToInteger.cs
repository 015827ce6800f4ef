/*
 * Widens a byte array of up to eight bytes into a 64-bit integer, treating the last byte as the
 * most significant one.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System;
    using System.Linq;

    public static class BytesToInteger
    {
        public static long ToLong(byte[] bytes)
        {
            // An array longer than eight bytes is rejected here, before any conversion happens.
            if (bytes.Length > 8)
            {
                throw new ArgumentException();
            }

            return BitConverter.ToInt64(ConvertTo8Bytes(bytes, true), 0);
        }

        /// <summary>
        /// No sign extension happens here, so an empty array gives 0.
        /// </summary>
        public static ulong ToULong(byte[] bytes)
        {
            if (bytes.Length > 8)
            {
                throw new ArgumentException();
            }
            return BitConverter.ToUInt64(ConvertTo8Bytes(bytes, false), 0);
        }

        private static byte[] ConvertTo8Bytes(byte[] bytes, bool signed)
        {
            var extendedBytes = new byte[8];
            for (int I = 0; I < bytes.Length; ++I)
            {
                extendedBytes[I] = bytes[I];
            }

            // For example, {0xFE, 0xFF} has 0xFF as its last byte, so the padding is 0xFF, and
            // ToLong gives -2 while ToULong gives 65534.
            if (signed && IsNegative(bytes))
            {
                for (int I = bytes.Length; I < 8; ++I)
                {
                    extendedBytes[I] = 0xFF;
                }
            }

            return extendedBytes;
        }

        /// <summary>
        /// An empty array makes Last() throw, so ToLong cannot take an empty array.
        /// </summary>
        private static bool IsNegative(byte[] bytes)
        {
            return bytes.Last() >= 0x80;
        }
    }
}
