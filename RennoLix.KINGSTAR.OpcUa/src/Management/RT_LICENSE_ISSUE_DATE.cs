namespace RennoLix.KINGSTAR.OpcUa.Management
{
    ///<summary>An object containing the date that the license was issued on.</summary>
    public class RT_LICENSE_ISSUE_DATE
    {
        /// <summary>Year license was issued on.</summary>
        public uint issueDateYear { get; set; }
        /// <summary>Month license was issued on.</summary>
        public uint issueDateMonth { get; set; }
        /// <summary>Day license was issued on.</summary>
        public uint issueDateDay { get; set; }
    }
}
