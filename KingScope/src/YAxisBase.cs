/*
 * Serves as the shared base for channels and channel groups used as Y axes. It holds the numeric
 * id, the zoom/pan flags and the axis order, and raises a change notification for each. It derives
 * the self-plus-children and self-plus-parent sets from the abstract Parent and Children that
 * subclasses supply. The flags and sequence have private setters and change only through the
 * public set methods or the explicitly implemented sequence interface.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public abstract class YAxisBase:PropertyChangedBase,IYAxis,IZoomPanInfo,IZoomPanInfoEditable,IYAxisSequenceEditable
    {
        public abstract bool IsChannelGroup { get; }
        public abstract string SciChartYAxisId { get; }
        private int id;
        public int Id
        {
            get => id;
            protected set
            {
                if (id == value)
                    return;
                id = value;
                // IdForDisplay is built from Id, so it is notified as well.
                RaisePropertyChanged(nameof(IdForDisplay));
                RaisePropertyChanged(nameof(Id));
            }
        }
        public bool IsChannel => !IsChannelGroup;

        public abstract IYAxis Parent { get; }
        public abstract IList<IYAxis> Children { get; }

        /// <summary>
        /// Groups get a "G" prefix: group 2 shows "G2", while channel 2 shows "2".
        /// </summary>
        public string IdForDisplay => (IsChannelGroup ? "G" : "") + Id;

        public bool IsZoomPanTarget
        {
            get => _isZoomPanTarget;
            private set
            {
                if (_isZoomPanTarget == value)
                    return;
                _isZoomPanTarget = value;
                RaisePropertyChanged(nameof(IsZoomPanTarget));
            }
        }
        public bool IsInZoomPanOnAllMode
        {
            get => _isInZoomPanOnAllMode;
            private set
            {
                if (_isInZoomPanOnAllMode == value)
                    return;
                _isInZoomPanOnAllMode = value;
                RaisePropertyChanged(nameof(IsInZoomPanOnAllMode));
            }
        }

        public int YAxisSequence
        {
            get => _yAxisSequence;
            private set
            {
                if (_yAxisSequence == value)
                    return;
                _yAxisSequence = value;
                RaisePropertyChanged(nameof(YAxisSequence));
            }
        }

        public void SetIsZoomPanTarget(bool isZoomPanTarget)
        {
            IsZoomPanTarget = isZoomPanTarget;
        }

        public void SetInZoomPanOnAllMode(bool isInZoomPanOnAllMode)
        {
            IsInZoomPanOnAllMode = isInZoomPanOnAllMode;
        }

        /// <summary>
        /// Explicit implementation, so the axis order can only be set through
        /// IYAxisSequenceEditable.
        /// </summary>
        void IYAxisSequenceEditable.SetYAxisSequence(int sequence)
        {
            YAxisSequence = sequence;
        }

        /// <summary>
        /// Self comes first, then the children, with duplicates dropped. Children must not be null
        /// or Union throws.
        /// </summary>
        public IEnumerable<IYAxis> SelfAndChildren =>
            new[] {this}.Union(Children);

        /// <summary>
        /// Top-level axes have a null Parent, which is filtered out, so the result holds one or two
        /// items.
        /// </summary>
        public IEnumerable<IYAxis> SelfAndParent =>
            new [] {this,Parent}.Where(d=>d != null);

        /// <summary>
        /// True for any channel itself, and for a group with at least one channel among its
        /// children.
        /// </summary>
        public bool ContainsChannels =>
            SelfAndChildren.Any(d => d.IsChannel);

        private bool _isZoomPanTarget;
        private bool _isInZoomPanOnAllMode;
        private int _yAxisSequence;
    }
}
