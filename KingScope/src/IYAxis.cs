/*
 * Declares the read-only view of a chart y-axis, linked to a parent and children, with its
 * zoom/pan flags; separate interfaces carry the setters for those flags and for the axis order.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// One y-axis of the chart: a channel with its own axis, or a group whose channels share one.
    /// </summary>
    public interface IYAxis : IZoomPanInfo, INotifyPropertyChanged
    {
        int Id { get; }
        bool IsChannelGroup { get; }
        bool IsChannel { get; }
        string SciChartYAxisId { get; }
        string IdForDisplay { get; }
        IYAxis Parent { get; }
        IList<IYAxis> Children { get; }
        IEnumerable<IYAxis> SelfAndChildren { get; }
        IEnumerable<IYAxis> SelfAndParent { get; }
        bool ContainsChannels { get; }
        int YAxisSequence { get; }
    }

    public interface IZoomPanInfo
    {
        /// <summary>
        /// IYAxis exposes these flags only for reading; changing them goes through
        /// IZoomPanInfoEditable.
        /// </summary>
        bool IsZoomPanTarget { get; }
        bool IsInZoomPanOnAllMode { get; }
    }

    public interface IZoomPanInfoEditable
    {
        void SetIsZoomPanTarget(bool isZoomPanTarget);
        void SetInZoomPanOnAllMode(bool isInZoomPanOnAllMode);
    }

    public interface IYAxisSequenceEditable
    {
        void SetYAxisSequence(int sequence);
    }
}
