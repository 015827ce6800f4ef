/*
 * Keeps the ordered list of Y axes on the chart: channels that are in no group, and groups that
 * have channels. Group changes and channel add/remove events update that list. After each event
 * every entry of the owner's GroupsAndChannels gets a new sequence number. The number is the
 * 1-based position in YAxes, channels inside a group take their group's number, and axes not in
 * the list get 0.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public class YAxesManager : PropertyChangedBase, IYAxesManager
    {
        public const int FIRST_YAXIS_SEQUENCE = 1;
        public const int EMTPY_YAXIS_SEQUENCE = 0;

        /// <summary>
        /// The order of this list sets each axis's sequence number.
        /// </summary>
        private readonly ObservableCollection<IYAxis> _yAxes = new ObservableCollection<IYAxis>();
        private readonly IChannelsOwner _channelsOwner;

        public YAxesManager(
            IGroupChangedNotifier groupChangedNotifier,
            IChannelAddedRemovedNotifier channelAddedRemovedNotifier,
            IChannelsOwner channelsOwner)
        {
            _channelsOwner = channelsOwner;
            YAxes = new KReadOnlyObservableCollection<IYAxis>(_yAxes);

            groupChangedNotifier.GroupChanged += OnGroupChanged;
            channelAddedRemovedNotifier.ChannelAddedRemoved += OnChannelAddedRemoved;
        }

        private void OnGroupChanged(object sender, GroupChangeEventArgs e)
        {
            // A channel leaving no group had its own axis, so that axis goes. Removals happen
            // before additions, and new axes are appended at the end.
            if (e.OriginalGroup == null)
            {
                _yAxes.Remove(e.Channel);
            }

            if (e.OriginalGroup?.IsEmpty ?? false)
            {
                _yAxes.Remove(e.OriginalGroup);
            }

            if (e.NewGroup == null)
            {
                _yAxes.Add(e.Channel);
            }

            // The group joins the list only when this channel is its first member. A null NewGroup
            // compares as not equal to 1.
            if (e.NewGroup?.Channels.Count == 1)
            {
                _yAxes.Add(e.NewGroup);
            }

            UpdateYAxesSequence();
        }

        private void OnChannelAddedRemoved(object sender, ChannelAddedRemovedEventArgs e)
        {
            // A deleted channel loses its axis; any other added channel is appended as its own
            // axis.
            if (e.Channel.IsDeleted)
            {
                _yAxes.Remove(e.Channel);
            }
            else
            {
                _yAxes.Add(e.Channel);
            }

            UpdateYAxesSequence();
        }

        private void UpdateYAxesSequence()
        {
            foreach (var axis in _channelsOwner.GroupsAndChannels)
            {
                // The cast throws InvalidCastException for an entry that does not implement
                // IYAxisSequenceEditable.
                var yAxisSequenceEditable = (IYAxisSequenceEditable)axis;
                var sequence = GetYAxisSequence(axis);
                yAxisSequenceEditable.SetYAxisSequence(sequence);
            }
        }

        private IReadOnlyObservableCollection<IYAxis> _YAxes;

        public IReadOnlyObservableCollection<IYAxis> YAxes
        {
            get
            {
                return _YAxes;
            }
            private set
            {
                if (Equals(_YAxes, value))
                {
                    return;
                }
                _YAxes = value;
                RaisePropertyChanged(nameof(YAxes));
            }
        }

        /// <summary>
        /// Follows Parent up to a root axis. For example, with YAxes holding [channel A, group G],
        /// A gets 1, a channel whose Parent is G gets 2, and a root not in YAxes gets 0.
        /// </summary>
        private int GetYAxisSequence(IYAxis yAxis)
        {
            if (yAxis.Parent != null)
            {
                return GetYAxisSequence(yAxis.Parent);
            }
            if (YAxes.Contains(yAxis))
            {
                return YAxes.IndexOf(yAxis) + FIRST_YAXIS_SEQUENCE;
            }
            return EMTPY_YAXIS_SEQUENCE;
        }
    }
}
