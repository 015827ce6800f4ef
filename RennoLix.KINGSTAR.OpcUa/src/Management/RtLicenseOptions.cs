namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// Real-Time license properties
    /// </summary>
    public class RtLicenseOptions
    {
        /// <summary>
        /// Gets the raw data
        /// </summary>
        public string Raw { get; set; }
        /// <summary>
        /// Gets the allowed processors
        /// </summary>
        public int RtProcessors { get; set; }
        /// <summary>
        /// Gets the customer ID
        /// </summary>
        public int RtCustomerId { get; set; }
    }
}
