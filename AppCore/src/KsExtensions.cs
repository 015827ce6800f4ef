/*
 * Extension helpers for the runtime's enums: a torque check on a subsystem's access mode, the bit
 * size and numeric type of each log data type, a type suited to charting, and a
 * master-interpolation mode test. Each of the three log-type switches throws a plain Exception for
 * any value it does not list. A log type that is missing from one switch fails only in that
 * method.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore 
{
    public static class KsExtensions
    {
        /// <summary>
        /// This is the same three-mode test as KsAccessModeHelper.IsTorqueEnabled, applied to the
        /// subsystem's Access.
        /// </summary>
        public static bool IsTorqueModeSupported(this ISubsystemModel subsystem)
        {
            return subsystem.Access == KsAccessMode.accessTor
                || subsystem.Access == KsAccessMode.accessPosVelTor
                || subsystem.Access == KsAccessMode.accessVelPosTor;
        }

        public static int GetBitSize(this KsLogDataType type)
        {
            switch (type)
            {
                // logBool counts as 1 bit, so a byte count made by dividing by 8 comes out as 0
                // for it.
                case KsLogDataType.logBool:    return 1;
                case KsLogDataType.logByte:    return 8;
                case KsLogDataType.logDInt:    return 32;
                case KsLogDataType.logDouble:    return 64;
                case KsLogDataType.logDWord:   return 32;
                case KsLogDataType.logFloat:    return 32;
                case KsLogDataType.logInt:    return 16;
                case KsLogDataType.logLInt:    return 64;
                case KsLogDataType.logLWord:   return 64;
                case KsLogDataType.logSInt:     return 8;
                case KsLogDataType.logWord:   return 16;
                default:
                    throw new Exception();
            }
        }

        public static NumericDataType GetNumericDataType(this KsLogDataType type)
        {
            switch (type)
            {
                case KsLogDataType.logBool: return NumericDataType.Bool;
                // Byte, Word, DWord and LWord map to unsigned types; SInt, Int, DInt and LInt map
                // to signed ones.
                case KsLogDataType.logByte: return NumericDataType.UInt8;
                case KsLogDataType.logDInt: return NumericDataType.Int32;
                case KsLogDataType.logDouble: return NumericDataType.Double;
                case KsLogDataType.logDWord: return NumericDataType.UInt32;
                case KsLogDataType.logFloat: return NumericDataType.Float;
                case KsLogDataType.logInt: return NumericDataType.Int16;
                case KsLogDataType.logLInt: return NumericDataType.Int64;
                case KsLogDataType.logLWord: return NumericDataType.UInt64;
                case KsLogDataType.logSInt: return NumericDataType.Int8;
                case KsLogDataType.logWord: return NumericDataType.UInt16;
                default:
                    throw new Exception();
            }
        }

        public static SciChartNumericDataType GetNumericDataTypeForSciChart(this KsLogDataType type)
        {
            switch (type)
            {
                // Each log type maps to a chart type that can hold all of its values. Every type
                // up to 32 bits, including the unsigned Byte and Word, fits in Int32.
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                case KsLogDataType.logSInt:
                case KsLogDataType.logInt:
                case KsLogDataType.logWord:
                case KsLogDataType.logDInt:
                    return SciChartNumericDataType.Int32;

                // DWord is unsigned 32-bit, so its upper values exceed Int32 and need Int64.
                case KsLogDataType.logDWord:
                case KsLogDataType.logLInt:
                    return SciChartNumericDataType.Int64;

                case KsLogDataType.logFloat:
                    return SciChartNumericDataType.Float;

                case KsLogDataType.logDouble:
                    return SciChartNumericDataType.Double;

                // LWord keeps its own unsigned 64-bit type because Int64 cannot hold its upper
                // half.
                case KsLogDataType.logLWord:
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
            // Only the three master-interpolated modes count: position, velocity and torque.
            return mode == McControlMode.modeMasterIntPos
                || mode == McControlMode.modeMasterIntVel
                || mode == McControlMode.modeMasterIntTor;
        }
    }
}
