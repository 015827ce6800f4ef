namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Adds digital I/O byte lengths to the module identity used for comparison.
    /// </summary>
    public interface IIoModuleComparisonInfo:IModuleComparisonInfo
    {
        /// <summary>
        /// Byte length of digital I/O input
        /// </summary>
        uint InputLength { get; }

        /// <summary>
        /// Byte length of digital I/O output
        /// </summary>
        uint OutputLength { get; }
    }
}
