namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Configuration and preference values.
    /// </summary>
    public class Configuration : IConfiguration
    {
        /// <summary>
        /// Reads the global app setting each time it is accessed.
        /// </summary>
        public bool IsAxelOffline => AppConfig.IsAxelOffline;
    }
}
