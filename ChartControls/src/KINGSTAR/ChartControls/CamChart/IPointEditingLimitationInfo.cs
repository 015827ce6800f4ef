namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IPointEditingLimitationInfo
    {
        /// <summary>
        /// This bound applies to master input and depends on the position mode.
        /// </summary>
        double MasterValueEditMin { get; }

        double MasterValueEditMax { get; }

        double MaxMasterValue_ForAbsolutePosition { get; set; }

        double MinMasterValue_ForAbsolutePosition { get; set; }

        //for absolute position, is not used
        //for relative position, limited by LimitationMin - point's previous value
        double MinMasterValue_ForRelativePosition { get; set; }

        /// <summary>
        /// When true, the minimum itself is accepted; otherwise the bound is exclusive.
        /// </summary>
        bool IsMasterValueEditMinAllowed { get; set; }
    }
}
