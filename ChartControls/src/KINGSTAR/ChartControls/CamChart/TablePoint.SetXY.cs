namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public partial class TablePoint
    {
        /// <summary>
        /// Moves the point to chart X; the master value follows, as X itself in absolute mode or
        /// as the distance from the previous point in relative mode.
        /// </summary>
        public void SetX(double xValue)
        {
            X = xValue;
            MasterValue = _camTablePositionMode.IsMasterAbsolute ? xValue : getMasterValueFromRelativeX();
        }

        /// <summary>
        /// Moves the point to chart Y; the slave value follows as SetX does for the master.
        /// </summary>
        public void SetY(double yValue)
        {
            Y = yValue;
            SlaveValue = _camTablePositionMode.IsSlaveAbsolute ? yValue : getSlaveValueFromRelativeY();
        }
    }
}
