/*
 * Formats integers as upper-case hex after the #x prefix: 255 gives #xFF, or #x FF with the spaced
 * variant. A negative Int32 shows its two's-complement bits, so -1 gives #xFFFFFFFF.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.Remoting;

namespace RennoLix.KINGSTAR.AppCore {
    public static class IntegerExtensions {
        public static string ToUiHexText(this Int32 value) {
            return String.Format("{0}{1:X}", AppConstants.UI_HEX_PREFIX, value);
        }
        public static string ToUiHexText(this UInt32 value) {
            return String.Format("{0}{1:X}", AppConstants.UI_HEX_PREFIX, value);
        }
        public static string ToUiHexTextWithSpaceSeparation(this UInt32 value) {
            return String.Format("{0} {1:X}", AppConstants.UI_HEX_PREFIX, value);
        }
    }
}
