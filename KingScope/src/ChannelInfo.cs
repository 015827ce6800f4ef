/*
 * Pairs a log channel with its scope chart channel. It also caches, once, a byte size and two
 * numeric types derived from the log channel's data type. KLogger reads the two numeric types to
 * pick each channel's buffer array and byte conversion.
 */
using System;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelInfo
    {
        public ChannelInfo(KsLogChannel logChannel, Channel scopeChannel)
        {
            LogChannel = logChannel;
            ScopeChannel = scopeChannel;
            // Integer division gives 0 for types under 8 bits, so the size is held at no less than
            // 1: 1 bit gives 1, 32 bits gives 4.
            TypeSizeInByte = Math.Max(1, logChannel.DataType.GetBitSize() / 8);
            DataType = LogChannel.DataType.GetNumericDataType();
            SciChartDataType = LogChannel.DataType.GetNumericDataTypeForSciChart();
        }

        public Channel ScopeChannel { get; private set; }

        public KsLogChannel LogChannel { get; private set; }

        public int TypeSizeInByte { get; private set; }

        public SciChartNumericDataType SciChartDataType { get; private set; }

        public NumericDataType DataType { get; private set; }
    }
}
