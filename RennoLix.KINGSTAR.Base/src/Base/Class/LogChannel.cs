using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.Base.Class {
    /// <summary>Class that represent a log channel</summary>
    public class LogChannel {
        /// <summary>
        /// Null until the owning log command first copies samples; PointsData returns null until
        /// then.
        /// </summary>
        internal IList<byte[]> _pointsData;

        /// <summary>Initializes a new instance of the <see cref="LogChannel"/> class with the specified log channel configuration.</summary>
        public LogChannel(KsLogChannel channel) {
            Channel = channel;
        }

        /// <summary>The channel configuration.</summary>
        public KsLogChannel Channel { get; private set; }
        /// <summary>The log channel raw data. This data is the result of the register to be sampled.</summary>
        public IList<byte[]> PointsData {
            get {
                return _pointsData;
            }
        }


        /// <summary>
        /// Each point is an 8-byte little-endian slot, and only the leading bytes for the channel's
        /// DataType are read. logSInt reads data[0] as a signed byte; logBool and logByte read it
        /// as unsigned.
        /// </summary>
        private static double ConvertToDouble(byte[] data, KsLogDataType actualType) {
            switch (actualType) {
                case KsLogDataType.logDouble:
                    return BitConverter.ToDouble(data, 0);
                case KsLogDataType.logFloat:
                    // A float widens to double exactly.
                    return BitConverter.ToSingle(data, 0);
                case KsLogDataType.logInt:
                    return BitConverter.ToInt16(data, 0);
                case KsLogDataType.logDInt:
                    return BitConverter.ToInt32(data, 0);
                case KsLogDataType.logLInt:
                    // Int64 and UInt64 values above 2^53 lose precision when turned into a double.
                    return BitConverter.ToInt64(data, 0);
                case KsLogDataType.logWord:
                    return BitConverter.ToUInt16(data, 0);
                case KsLogDataType.logDWord:
                    return BitConverter.ToUInt32(data, 0);
                case KsLogDataType.logLWord:
                    return BitConverter.ToUInt64(data, 0);
                case KsLogDataType.logSInt:
                    return unchecked((sbyte)data[0]);
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                    return data[0];
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// logDouble is not accepted here and throws NotSupportedException, because narrowing a
        /// double to a float would lose precision.
        /// </summary>
        private static float ConvertToFloat(byte[] data, KsLogDataType actualType) {
            switch (actualType) {
                case KsLogDataType.logFloat:
                    return BitConverter.ToSingle(data, 0);
                case KsLogDataType.logInt:
                    return BitConverter.ToInt16(data, 0);
                case KsLogDataType.logDInt:
                    return BitConverter.ToInt32(data, 0);
                case KsLogDataType.logLInt:
                    // Large 32-bit and 64-bit integers lose low-order precision in a float, which
                    // keeps only 24 significant bits.
                    return BitConverter.ToInt64(data, 0);
                case KsLogDataType.logWord:
                    return BitConverter.ToUInt16(data, 0);
                case KsLogDataType.logDWord:
                    return BitConverter.ToUInt32(data, 0);
                case KsLogDataType.logLWord:
                    return BitConverter.ToUInt64(data, 0);
                case KsLogDataType.logSInt:
                    return unchecked((sbyte)data[0]);
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                    return data[0];
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Only types whose whole range fits in an int are accepted; DWord, LInt, LWord and the
        /// floating types throw NotSupportedException.
        /// </summary>
        private static int ConvertToInt32(byte[] data, KsLogDataType actualType) {
            switch (actualType) {
                case KsLogDataType.logInt:
                    return BitConverter.ToInt16(data, 0);
                case KsLogDataType.logDInt:
                    return BitConverter.ToInt32(data, 0);
                case KsLogDataType.logWord:
                    return BitConverter.ToUInt16(data, 0);
                case KsLogDataType.logSInt:
                    // A byte above 127 is reinterpreted as a negative signed byte.
                    return unchecked((sbyte)data[0]);
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                    return data[0];
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// logLWord throws NotSupportedException because values above long.MaxValue would not fit.
        /// </summary>
        private static long ConvertToInt64(byte[] data, KsLogDataType actualType) {
            switch (actualType) {
                case KsLogDataType.logInt:
                    return BitConverter.ToInt16(data, 0);
                case KsLogDataType.logDInt:
                    return BitConverter.ToInt32(data, 0);
                case KsLogDataType.logLInt:
                    return BitConverter.ToInt64(data, 0);
                case KsLogDataType.logWord:
                    return BitConverter.ToUInt16(data, 0);
                case KsLogDataType.logDWord:
                    return BitConverter.ToUInt32(data, 0);
                case KsLogDataType.logSInt:
                    return unchecked((sbyte)data[0]);
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                    return data[0];
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Signed types throw NotSupportedException so a negative value is never changed into a
        /// large unsigned one.
        /// </summary>
        private static ulong ConvertToUInt64(byte[] data, KsLogDataType actualType) {
            switch (actualType) {
                case KsLogDataType.logWord:
                    return BitConverter.ToUInt16(data, 0);
                case KsLogDataType.logDWord:
                    return BitConverter.ToUInt32(data, 0);
                case KsLogDataType.logLWord:
                    return BitConverter.ToUInt64(data, 0);
                case KsLogDataType.logBool:
                case KsLogDataType.logByte:
                    return data[0];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>Gets the value of the point at the specified index, in <see cref="double"/> format.</summary>
        /// <param name="PointIndex">The index point to retrieve</param>
        public double GetDoubleValue(int PointIndex) {
            // PointIndex is passed on unchecked; an index out of range, or reading before any data
            // was copied, throws from the list access.
            return ConvertToDouble(_pointsData[PointIndex], Channel.DataType);
        }
        /// <summary>Gets the value of the point at the specified index, in <see cref="float"/> format.</summary>
        /// <param name="PointIndex">The index point to retrieve.</param>
        public float GetFloatValue(int PointIndex) {
            return ConvertToFloat(_pointsData[PointIndex], Channel.DataType);
        }
        /// <summary>Gets the value of the point at the specified index, in <see cref="int"/> type.</summary>
        /// <param name="PointIndex">The index point to retrieve.</param>
        public int GetIntValue(int PointIndex) {
            return ConvertToInt32(_pointsData[PointIndex], Channel.DataType);
        }
        /// <summary>Gets the value of the point at the specified index, in <see cref="long"/> type.</summary>
        /// <param name="PointIndex">The index point to retrieve.</param>
        public long GetLongValue(int PointIndex) {
            return ConvertToInt64(_pointsData[PointIndex], Channel.DataType);
        }
        /// <summary>Gets the value of the point at the specified index, in <see cref="ulong"/> type.</summary>
        /// <param name="PointIndex">The index point to retrieve.</param>
        public ulong GetULongValue(int PointIndex) {
            return ConvertToUInt64(_pointsData[PointIndex], Channel.DataType);
        }
    }
}
