namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure holds extra information about cam movement
    /// </summary>
    public class McCamInfo
    {
        /// <summary>
        /// Specifies whether the slave is within synchronization range or not
        /// </summary>
        public bool InSync { get; internal set; }

        /// <summary>
        /// End of cam curve
        /// </summary>
        public bool EndOfProfile { get; internal set; }

        /// <summary>
        /// Used when this command is called with Periodic repetition value
        /// </summary>
        public int RepetitionCount { get; internal set; }

        /// <summary>
        /// Index of the row in cam profile string
        /// </summary>
        public int RowIndex { get; internal set; }
        
        /// <summary>
        /// Slave axis position at the moment when the command is executed
        /// </summary>
        public double SlaveTargetPosition { get; internal set; }

        /// <summary>
        /// Minimum position on the slave axis
        /// </summary>
        public double MinimumSlavePosition { get; internal set; }

        /// <summary>
        /// Maximum position on the slave axis
        /// </summary>
        public double MaximumSlavePosition { get; internal set; }
    }
}
