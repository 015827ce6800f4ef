namespace RennoLix.KINGSTAR.OpcUa.Management
{
    ///<summary>A object containing the result of a call to the VerifyLicenseFeature method.</summary>
    public class RT_LICENSE_INFO
    {
        /// <summary>Always set to 128.</summary>
        public int size { get; set; }
        /// <summary>Always set to 3.</summary>
        public int structureVersion { get; set; }
        /// <summary>The name of the feature requested. Ie "CAT31".</summary>
        public string featureName { get; set; }
        /// <summary>The major version of the feature requested.</summary>
        public uint majorVersion { get; set; }
        /// <summary>The license status of the feature requested.</summary>
        public RT_FEATURE_LICENSE_STATUS status { get; set; }
        /// <summary>True if RennoLix supports the feature requested and the dongle is currently plugged in (time based licenses rely on the system time of the computer).</summary>
        public bool isFeatureInstalled { get; set; }
        /// <summary>The expiration date of a time based license.</summary>
        public RT_LICENSE_EXPIRATION_DATE expirationDate { get; set; }
        /// <summary>The date the license was issued.</summary>
        public RT_LICENSE_ISSUE_DATE issueDate { get; set; }
        /// <summary>The serial number of the license dongle. The license dongle is the USB token that RennoLix uses to manage licenses (usually located on the RTX controller).</summary>
        public string dongleSerialNumber { get; set; }
        /// The options the customer has whether the customer is on a time or trigger based license. Only one is set for a given license dongle and the other is ignored, see RtLicenseOptions documentation for more details.
        public RtLicenseOptions options { get; set; }
    }
}
