/*
 * Maps IEC types to their widths: GetSupportedIoType lists the types usable for I/O, GetBitSize
 * gives each width in bits, and GetByteSize turns that into bytes. STRING and any other unlisted
 * type has no fixed width and yields null.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{

    public static class IEC_Type_Helper
    {
        public static List<IEC_Type> GetSupportedIoType()
        {
            // A new list is built on each call, so a caller that changes it affects no other
            // caller.
            return new List<IEC_Type>()
            {
                IEC_Type.BOOL,
                IEC_Type.SINT,
                IEC_Type.USINT,
                IEC_Type.INT,
                IEC_Type.UINT,
                IEC_Type.DINT,
                IEC_Type.UDINT,
                IEC_Type.BYTE,
                IEC_Type.WORD,
                IEC_Type.DWORD,
                IEC_Type.REAL,
                IEC_Type.LREAL
            };
        }

        /// <summary>
        /// bit位数量
        /// </summary>
        public static int? GetBitSize(this IEC_Type type)
        {
            switch (type)
            {
                case IEC_Type.BOOL: return 1;

                case IEC_Type.SINT:
                case IEC_Type.USINT:
                case IEC_Type.BYTE: return 8;

                case IEC_Type.INT:
                case IEC_Type.UINT:
                case IEC_Type.WORD: return 16;

                case IEC_Type.DINT:
                case IEC_Type.REAL:
                case IEC_Type.UDINT:
                case IEC_Type.DWORD: return 32;

                case IEC_Type.LREAL: return 64;

                case IEC_Type.STRING:
                default:
                    return null;
            }
        }
        /// <summary>
        /// 字节数量
        /// </summary>
        public static int? GetByteSize(IEC_Type type)
        {
            var bitCount = GetBitSize(type);
            // A null bit count makes bitCount % 8 null, which is not equal to 0, so null returns
            // here. BOOL's 1 % 8 = 1 also returns null, while LREAL gives 64 / 8 = 8.
            if (bitCount % 8 != 0)
                return null;
            return bitCount / 8;
        }
    }
}
