namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents CANopen EoE module
    /// </summary>
    public class CanOpenSetting : ModuleConfiguration
    {        
        /// <summary>
        /// CAN ID of the module
        /// </summary>
        public int CanId { get; set; }

        /// <summary>
        /// PDO assignment information of the receive PDO table of the module
        /// </summary>
        public CanPdo[] RxPdos { get; set; }

        /// <summary>
        /// PDO assignment information of the transmit PDO table of the module.
        /// </summary>
        public CanPdo[] TxPdos { get; set; }

        /// <summary>
        /// SDO commands that will be executed when to subsystem transition mode Preop>Safeop or Safeop>Op occurrs
        /// </summary>
        public SdoCommand[] SdoCommands { get; set; }
    }
}
