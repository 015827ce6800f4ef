/*
 * Formats bytes as uppercase hex, two characters each, so { 0x0A, 0xFF } becomes "0AFF" and an
 * empty array becomes "".
 */
using System.Text;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class BinaryHelper
    {
        public static string ToHexString(this byte[] binary) 
        {
            var sb = new StringBuilder(binary.Length * 2);
            foreach (var b in binary)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }
    }
}
