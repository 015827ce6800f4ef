/*
 * Computes a position offset for an index from the motion actual position and the unit conversion
 * parameters.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IPositionOffsetCalculator
    {
        double GetPositionOffset(int index, double motionActualPosition, UnitConversionParameters unitConversionParameters);
    }
}
