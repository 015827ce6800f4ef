using ESIBase;
using ESIParser;

namespace ESIImport
{
    public static class PdoExtensions
    {
        /// <summary>
        /// Every direction other than RX maps to TX.
        /// </summary>
        public static SmType GetSmType(this PdoDir @this) => @this == PdoDir.RX ? SmType.RX : SmType.TX;
    }
}
