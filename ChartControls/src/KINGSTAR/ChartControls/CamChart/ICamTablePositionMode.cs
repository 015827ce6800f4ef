namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface ICamTablePositionMode
    {
        /// <summary>
        /// Absolute mode: X axis value of table point data is just the Master value entered by user
        /// Relative mode: X axis value of table point data is Master value + PreviousPoint.X
        /// </summary>
        bool IsMasterAbsolute { get; set; }

        /// <summary>
        /// Absolute mode: Y axis value of table point data is just the Slave value entered by user
        /// Relative mode: Y axis value of table point data is Slave value + PreviousPoint.Y
        /// </summary>
        bool IsSlaveAbsolute { get; set; }

        bool IsMasterRelative { get; }

        bool IsSlaveRelative { get; }

        /// <summary>
        /// Only when this is true does the profile line updater patch its series incrementally.
        /// </summary>
        bool IsBothAbsolute { get; }

        /// <summary>
        /// When true, SlaveVelocityRatioUpdater leaves every velocity ratio untouched.
        /// </summary>
        bool IsBothRelative { get; }
    }
}
