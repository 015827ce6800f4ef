using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// An axis' position offset: its actual position in user units less the position its encoder
    /// counts give through the unit conversion, so that applying the offset again after a restart
    /// brings back the same actual position.
    /// </summary>
    public class PositionOffsetCalculator : IPositionOffsetCalculator
    {
        private readonly IApi _api;

        public PositionOffsetCalculator(IApi api)
        {
            _api = api;
        }

        public double GetPositionOffset(int index, double motionActualPosition, UnitConversionParameters unitConversionParameters)
        {
            var counts = _api.ReadAxisActualPosition(index);
            if (counts.ErrorId != KsError.errNoError)
            {
                throw new KsException(counts.ErrorId);
            }

            double position = counts.Value;
            if (unitConversionParameters.Enabled)
            {
                position = position * unitConversionParameters.Denominator / unitConversionParameters.Numerator;
                if (unitConversionParameters.Reverse != 0)
                {
                    position = -position;
                }
            }

            return motionActualPosition - position;
        }
    }
}
