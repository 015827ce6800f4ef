/*
 * Maps each IEC_Type to its storage width: GetBitSize gives the bit count, and GetByteSize derives
 * whole bytes from it. STRING and unlisted types give null.
 */
namespace KsTuning.RennoTo {
    public static class IEC_Type_Helper {
        public static int? GetBitSize(IEC_Type type) {
            switch (type) {
                case IEC_Type.BOOL: return 1;
                case IEC_Type.SINT: return 8;
                case IEC_Type.USINT: return 8;
                case IEC_Type.INT: return 16;
                case IEC_Type.UINT: return 16;
                case IEC_Type.DINT: return 32;
                case IEC_Type.UDINT: return 32;
                case IEC_Type.BYTE: return 8;
                case IEC_Type.WORD: return 16;
                case IEC_Type.DWORD: return 32;
                case IEC_Type.REAL: return 32;
                case IEC_Type.LREAL: return 64;
                case IEC_Type.STRING: return null;
                default: return null;
            };
        }

        public static int? GetByteSize(IEC_Type type) {
            // Nulls pass through: BOOL gives 1 % 8 = 1, so null; LREAL gives 64 / 8 = 8; a null
            // bit size fails the comparison and also returns null.
            return GetBitSize(type) % 8 == 0 ? GetBitSize(type) / 8 : null;
        }
    }

}
