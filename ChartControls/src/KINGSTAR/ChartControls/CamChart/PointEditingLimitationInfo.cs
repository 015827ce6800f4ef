/*
 * Picks the master input limits by mode. Absolute mode uses the stored absolute minimum and
 * maximum. Relative mode uses the relative minimum and has no upper limit.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class PointEditingLimitationInfo : IPointEditingLimitationInfo
    {
        private readonly ICamTablePositionMode _camTablePositionMode;

        public PointEditingLimitationInfo(ICamTablePositionMode camTablePositionMode)
        {
            _camTablePositionMode = camTablePositionMode;
        }

        public double MasterValueEditMin => _camTablePositionMode.IsMasterAbsolute ? MinMasterValue_ForAbsolutePosition : MinMasterValue_ForRelativePosition;

        /// <summary>
        /// double.MaxValue marks "no limit": TablePoint passes null in its place to its range
        /// check.
        /// </summary>
        public double MasterValueEditMax => _camTablePositionMode.IsMasterAbsolute ? MaxMasterValue_ForAbsolutePosition : double.MaxValue;

        public double MinMasterValue_ForAbsolutePosition { get; set; }

        public double MaxMasterValue_ForAbsolutePosition { get; set; }

        public double MinMasterValue_ForRelativePosition { get; set; }

        public bool IsMasterValueEditMinAllowed { get; set; }
    }
}
