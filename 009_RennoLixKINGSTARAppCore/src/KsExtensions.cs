using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore 
{
    /// <summary>
    /// Extension helpers that map KINGSTAR enums to capabilities and to the data types used for
    /// logging and charting.
    /// </summary>
    public static class KsExtensions
    {
        /// <summary>
        /// True only for the three torque access modes. KsAccessModeHelper.IsTorqueEnabled tests
        /// the same set, so keep the two lists in step.
        /// </summary>
        public static bool IsTorqueModeSupported(this ISubsystemModel subsystem)
        {
            return subsystem.Access == KsAccessMode.TORQUE
                || subsystem.Access == KsAccessMode.CYCLE_SYNC_TORQUE
                || subsystem.Access == KsAccessMode.VENDOR_CYCLE_SYNC_TORQUE;
        }

        /// <summary>
        /// Width in bits of one logged sample. Any type without a case throws, so a new
        /// KsLogDataType member also needs a case in GetNumericDataType and
        /// GetNumericDataTypeForSciChart.
        /// </summary>
        public static int GetBitSize(this KsLogDataType type)
        {
            switch (type)
            {
                case KsLogDataType.CMN_LOGDATA_BIT:    return 1;
                case KsLogDataType.CMN_LOGDATA_UI8:    return 8;
                case KsLogDataType.CMN_LOGDATA_I32:    return 32;
                case KsLogDataType.CMN_LOGDATA_R64:    return 64;
                case KsLogDataType.CMN_LOGDATA_UI32:   return 32;
                case KsLogDataType.CMN_LOGDATA_R32:    return 32;
                case KsLogDataType.CMN_LOGDATA_I16:    return 16;
                case KsLogDataType.CMN_LOGDATA_I64:    return 64;
                case KsLogDataType.CMN_LOGDATA_UI64:   return 64;
                case KsLogDataType.CMN_LOGDATA_I8:     return 8;
                case KsLogDataType.CMN_LOGDATA_UI16:   return 16;
                default:
                    throw new Exception();
            }
        }

        public static NumericDataType GetNumericDataType(this KsLogDataType type)
        {
            switch (type)
            {
                case KsLogDataType.CMN_LOGDATA_BIT: return NumericDataType.Bool;
                case KsLogDataType.CMN_LOGDATA_UI8: return NumericDataType.UInt8;
                case KsLogDataType.CMN_LOGDATA_I32: return NumericDataType.Int32;
                case KsLogDataType.CMN_LOGDATA_R64: return NumericDataType.Double;
                case KsLogDataType.CMN_LOGDATA_UI32: return NumericDataType.UInt32;
                case KsLogDataType.CMN_LOGDATA_R32: return NumericDataType.Float;
                case KsLogDataType.CMN_LOGDATA_I16: return NumericDataType.Int16;
                case KsLogDataType.CMN_LOGDATA_I64: return NumericDataType.Int64;
                case KsLogDataType.CMN_LOGDATA_UI64: return NumericDataType.UInt64;
                case KsLogDataType.CMN_LOGDATA_I8: return NumericDataType.Int8;
                case KsLogDataType.CMN_LOGDATA_UI16: return NumericDataType.UInt16;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Every type that fits a signed 32-bit value shares Int32. UI32 widens to Int64 because
        /// its upper half does not fit Int32, and UI64 keeps its own type because Int64 cannot hold
        /// values above long.MaxValue.
        /// </summary>
        public static SciChartNumericDataType GetNumericDataTypeForSciChart(this KsLogDataType type)
        {
            switch (type)
            {
                case KsLogDataType.CMN_LOGDATA_BIT:
                case KsLogDataType.CMN_LOGDATA_UI8:
                case KsLogDataType.CMN_LOGDATA_I8:
                case KsLogDataType.CMN_LOGDATA_I16:
                case KsLogDataType.CMN_LOGDATA_UI16:
                case KsLogDataType.CMN_LOGDATA_I32:
                    return SciChartNumericDataType.Int32;

                case KsLogDataType.CMN_LOGDATA_UI32:
                case KsLogDataType.CMN_LOGDATA_I64:
                    return SciChartNumericDataType.Int64;

                case KsLogDataType.CMN_LOGDATA_R32:
                    return SciChartNumericDataType.Float;

                case KsLogDataType.CMN_LOGDATA_R64:
                    return SciChartNumericDataType.Double;

                case KsLogDataType.CMN_LOGDATA_UI64:
                    return SciChartNumericDataType.UInt64;

                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// 主 interpolation 模式 
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool IsMasterInterpolationMode(this McControlMode mode)
        {
            // Only these three modes count. Any other McControlMode returns false.
            return mode == McControlMode.InterpolatedMove
                || mode == McControlMode.LinearInterpolatedMove
                || mode == McControlMode.CircularInterpolatedMove;
        }
    }
}
