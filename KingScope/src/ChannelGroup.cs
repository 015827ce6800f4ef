/*
 * Models a Y axis that stands for a group of channels. Its channel list can be read by anyone but
 * changed only through the explicit IChannelGroupEditable methods, and only when the caller type
 * passed in is GroupingManager. A collection-changed handler keeps IsEmpty in step with the list
 * after every add or remove. IsEmpty in turn drives IsEmptyZommPanTargetGroup. As an axis the
 * group is always a root: Parent is null, and Children returns its channels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelGroup : YAxisBase, IChannelGroupEditable
    {
        public static readonly string Y_AXIS_ID_PREFIX = "Group_";

        private readonly ObservableCollection<Channel> _channels = new ObservableCollection<Channel>();

        /// <summary>
        /// IsEmpty is set before the handler is attached, so a new group starts with IsEmpty true.
        /// The handler then recomputes it from the count on each collection change.
        /// </summary>
        public ChannelGroup(int id = 0)
        {
            Id = id;
            Channels = new ReadOnlyObservableCollection<Channel>(_channels);
            IsEmpty = _channels.Count == 0;

            ((INotifyCollectionChanged)Channels).CollectionChanged += (s, e) => { IsEmpty = _channels.Count == 0; };
        }

        public override bool IsChannelGroup
        {
            get
            {
                return true;
            }
        }

        public override IYAxis Parent
        {
            get
            {
                return null;
            }
        }


        public override IList<IYAxis> Children
        {
            get
            {
                // A new list is built on every read, so callers get a snapshot; changing that list
                // does not change the group.
                return Channels.OfType<IYAxis>().ToList();
            }
        }

        private bool _IsEmpty;

        public bool IsEmpty
        {
            get
            {
                return _IsEmpty;
            }
            private set
            {
                if (_IsEmpty == value)
                {
                    return;
                }
                _IsEmpty = value;
                // IsEmptyZommPanTargetGroup depends on IsEmpty, so it is announced as well. This
                // happens only when IsEmpty actually flips.
                RaisePropertyChanged(nameof(IsEmptyZommPanTargetGroup));
                RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        public override string SciChartYAxisId
        {
            get
            {
                // For example, Id 3 gives the axis id "Group_3".
                return $"{Y_AXIS_ID_PREFIX}{Id}";
            }
        }

        private ReadOnlyObservableCollection<Channel> _Channels;

        public ReadOnlyObservableCollection<Channel> Channels
        {
            get
            {
                return _Channels;
            }
            private set
            {
                if (Equals(_Channels, value))
                {
                    return;
                }
                _Channels = value;
                RaisePropertyChanged(nameof(Children));
                RaisePropertyChanged(nameof(Channels));
            }
        }

        public string YAxisTitle
        {
            get
            {
                return $"{KsLanguage.LAN.GROUP} {Id}";
            }
        }

        /// <summary>
        /// Any caller type other than GroupingManager throws NotSupportedException before the list
        /// is touched. ObservableCollection accepts duplicates, so adding the same channel twice
        /// stores it twice.
        /// </summary>
        void IChannelGroupEditable.AddChannel(Channel channel, Type callerType)
        {
            if (callerType != typeof(GroupingManager))
            {
                throw new NotSupportedException();
            }
            _channels.Add(channel);
        }

        /// <summary>
        /// Remove takes out only the first matching entry. A channel not in the group leaves the
        /// list and IsEmpty unchanged.
        /// </summary>
        void IChannelGroupEditable.RemoveChannel(Channel channel, Type callerType)
        {
            if (callerType != typeof(GroupingManager))
            {
                throw new NotSupportedException();
            }
            _channels.Remove(channel);
        }

        public bool IsEmptyZommPanTargetGroup
        {
            get
            {
                return IsZoomPanTarget && IsEmpty;
            }
        }
    }
}
