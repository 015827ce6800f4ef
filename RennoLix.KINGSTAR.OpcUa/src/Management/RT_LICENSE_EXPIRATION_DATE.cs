namespace RennoLix.KINGSTAR.OpcUa.Management
{
    ///<summary>An object containing the expiration date of your KINGSTAR license.</summary>
    public class RT_LICENSE_EXPIRATION_DATE
    {
        /// <summary>Year license expires on.</summary>
        public uint expirationDateYear { get; set; }
        /// <summary>Month license expires on.</summary>
        public uint expirationDateMonth { get; set; }
        /// <summary>Day license expires on.</summary>
        public uint expirationDateDay { get; set; }
        /// <summary>How many days have been used of the total amount supported by a time based license.</summary>
        public uint daysUntilExpiration { get; set; }
    }
}
