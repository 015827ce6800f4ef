namespace ESIImport
{
    /// <summary>
    /// Contract to show a new device configuration dialog
    /// </summary>
    public interface INewDeviceConfigDialogService
    {
        /// <summary>
        /// Shows a new device configuration dialog
        /// </summary>
        void ShowDialog();
    }
}
