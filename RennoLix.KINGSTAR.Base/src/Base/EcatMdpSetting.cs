namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents EtherCAT master distributed protocol (MDP) module
    /// </summary>
    public class EcatMdpSetting : ModuleConfiguration
    {
        /// <summary>
        /// The slot number where the module is placed in MDP chain
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// Expected input length from MDP module
        /// </summary>
        public int InputLength { get; set; }

        /// <summary>
        /// Expected output length from MDP module
        /// </summary>
        public int OutputLength { get; set; }

        /// <summary>
        /// SDO commands that will be executed when to subsystem transition mode Init>Preop, Preop>Safeop or Safeop>Op occurrs
        /// </summary>
        public SdoCommand[] SdoCommands { get; set; }
    }
}
