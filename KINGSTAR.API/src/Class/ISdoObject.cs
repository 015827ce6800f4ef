using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// LastError reports the result of the most recent access; Index and SubIndex together address
    /// one object.
    /// </summary>
    public interface ISdoObject
    {
        KsError LastError { get; }
        /// <summary>
        /// Object index of SDO
        /// </summary>
        ushort Index { get; }

        /// <summary>
        /// Object sub-index of SDO.
        /// </summary>
        byte SubIndex { get; }
    }
}
