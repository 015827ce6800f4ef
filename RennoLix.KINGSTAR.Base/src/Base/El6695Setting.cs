namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents EL6695 module
    /// </summary>
    public class El6695Setting : ModuleConfiguration
    {
        /// <summary>
        /// Pdo option assigned to the module. 1-Input/Output, 2- Input only or 3- Output only
        /// </summary>
        public int Pdo { get; set; }

        /// <summary>
        /// Length of the input assigned for the module
        /// </summary>
        public int InputLength { get; set; }

        /// <summary>
        /// Length of the output assigned for the module
        /// </summary>
        public int OutputLength { get; set; }
        
        /// <summary>
        /// Specify to overwrite chassis configuration file information
        /// </summary>
        public bool ForceDownload { get; set; }
    }
}
