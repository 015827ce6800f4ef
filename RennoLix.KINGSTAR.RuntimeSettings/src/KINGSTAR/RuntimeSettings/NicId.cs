namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// An adapter model: its PCI vendor and device ids, in upper-case hex without prefix.
    /// </summary>
    public class NicId
    {
        public NicId(string vendorId, string deviceId)
        {
            VendorID = vendorId;
            DeviceID = deviceId;
        }

        public string VendorID { get; }

        public string DeviceID { get; }

        /// <summary>
        /// Vendor id followed by device id, e.g. "8086" and "1533" give "80861533", the key
        /// Nic.DeviceModelKey gives for the same model.
        /// </summary>
        public string DeviceModelKey => VendorID + DeviceID;
    }
}
