/*
 * Holds a channel's samples in a SciChart series with int cycles on x. The y type is chosen once,
 * in the constructor, from the buffer type. Because the inner series cannot change type, a channel
 * whose value type changes needs a new instance.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// A channel's samples: cycle against value, in the value type its buffer has.
    /// </summary>
    public class XyDataSeriesExt
    {
        public XyDataSeriesExt(Channel channel, SciChartNumericDataType bufferType)
        {
            Channel = channel;
            BufferType = bufferType;
            InnerSeries = createSeries(bufferType);
        }

        public Channel Channel { get; }

        public SciChartNumericDataType BufferType { get; }

        public IDataSeries InnerSeries { get; }

        private static IDataSeries createSeries(SciChartNumericDataType bufferType)
        {
            // Only these five buffer types have a series. Any other type throws from the
            // constructor, so no instance is created for it.
            switch (bufferType)
            {
                case SciChartNumericDataType.Double:
                    return new XyDataSeries<int, double>();
                case SciChartNumericDataType.Float:
                    return new XyDataSeries<int, float>();
                case SciChartNumericDataType.Int32:
                    return new XyDataSeries<int, int>();
                case SciChartNumericDataType.Int64:
                    return new XyDataSeries<int, long>();
                case SciChartNumericDataType.UInt64:
                    return new XyDataSeries<int, ulong>();
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
