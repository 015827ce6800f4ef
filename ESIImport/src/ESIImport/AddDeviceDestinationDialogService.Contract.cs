namespace ESIImport
{
    /// <summary>
    /// Add device destination
    /// </summary>
    public enum AddDeviceDestination
    {
        /// <summary>
        /// Add to user database
        /// </summary>
        UserDB,
        /// <summary>
        /// Add to a new database 
        /// </summary>
        NewDB,
        /// <summary>
        /// Cancel operation
        /// </summary>
        Cancel
    }

    /// <summary>
    /// Contract to show a dialog to ask user where to add device to and to get user input
    /// </summary>
    public interface IAddDeviceDestinationDialogService
    {
        /// <summary>
        /// Call to show a dialog to ask user where to add the device to and to get user input
        /// </summary>
        /// <returns>user's selection</returns>
        AddDeviceDestination AskAddDeviceDestination();
    }
}
