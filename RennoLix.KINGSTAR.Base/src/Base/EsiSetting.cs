namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents EtherCAT module
    /// </summary>
    public class EsiSetting : ModuleConfiguration
    {
        /// <summary>
        /// Device name as it is defined in ESI file
        /// </summary>
        public string DeviceName { get; set; }
    }
}
