using ESIBase;
using ESIParser;

namespace ESIImport
{
    public static class PdoExtensions
    {
        /// <summary>
        /// Rx maps to outputs; every other direction maps to inputs.
        /// </summary>
        public static SmType GetSmType(this PdoDir @this) => @this == PdoDir.Rx ? SmType.Outputs : SmType.Inputs;

        /// <summary>
        /// Inputs carry Tx PDOs and outputs Rx PDOs; a mailbox sync manager carries none.
        /// </summary>
        public static PdoDir? GetPdoDir(this SmType @this)
        {
            switch (@this)
            {
                case SmType.Inputs:
                    return PdoDir.Tx;
                case SmType.Outputs:
                    return PdoDir.Rx;
                default:
                    return null;
            }
        }
    }
}
