namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Vendor, product code, alias and index together identify a module; Index counts only within
    /// modules of the same type.
    /// </summary>
    public interface IModuleComparisonInfo
    {
        /// <summary>
        /// Vendor ID
        /// </summary>
        uint VendorId { get; }

        /// <summary>
        /// Product code of EtherCAT slave
        /// </summary>
        uint ProductCode { get; }

        /// <summary>
        /// Ethercat alias number
        /// </summary>
        ushort EthercatAlias { get; }

        /// <summary>
        /// Index within same type of modules
        /// </summary>
        int Index { get; }
    }
}
