namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents EtherCAT FSOs module
    /// </summary>
    public class SafetySetting : ModuleConfiguration
    {
        /// <summary>
        /// Protocol type that is used to communicate between master device(error exit) and fSOE(error response) module
        /// </summary>
        public SafetyType Type { get; set; }

        /// <summary>
        /// Safety controller index assigned to this fSOE module
        /// </summary>
        public int ControllerIndex { get; set; }

        /// <summary>
        /// Whether safety data or standard data will be placed first in PDO frame
        /// </summary>
        public bool SafetyDataFirst { get; set; }

        /// <summary>
        /// Length of the input from fOSE module to KINGSTAR safety controller
        /// </summary>
        public int SafetyInputLength { get; set; }

        /// <summary>
        /// Length of the output from KINGSTAR safety controller to fOSE module
        /// </summary>
        public int SafetyOutputLength { get; set; }

        /// <summary>
        /// Length of the input from fOSE module to KINGSTAR standard logic control algorithm
        /// </summary>
        public int StandardInputLength { get; set; }

        /// <summary>
        /// Length of the output from KINGSTAR standard logic control algorithm to fOSE module
        /// </summary>
        public int StandardOutputLength { get; set; }
    }
}
