/*
 * Records whether the master and slave axes of a cam table use absolute positions; each relative
 * flag is simply the negation of its absolute flag, so setting the absolute flags defines every
 * other property.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class CamTablePositionMode : ICamTablePositionMode
    {
        #region -- API --

        public bool IsMasterAbsolute { get; set; }
        public bool IsSlaveAbsolute { get; set; }

        public bool IsMasterRelative => !IsMasterAbsolute;
        public bool IsSlaveRelative => !IsSlaveAbsolute;
        public bool IsBothAbsolute => IsMasterAbsolute && IsSlaveAbsolute;
        public bool IsBothRelative => IsMasterRelative && IsSlaveRelative;

        #endregion
    }
}
