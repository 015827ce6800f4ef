/*
 * Builds a fixed set of eight channels and four channel groups and exposes them as read-only
 * collections. It turns each channel's IsDeleted property change into a ChannelAddedRemoved event.
 * Every channel starts marked deleted, so a channel counts as added later when IsDeleted is
 * cleared and the same event fires. Groups and channels are also offered as one sequence of Y axes
 * for consumers that treat both alike.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelsOwner : PropertyChangedBase, IChannelsOwner, IChannelAddedRemovedNotifier
    {
        public ChannelsOwner()
        {
            // Channels are numbered from 1, so i = 0 gives channel 1. IsDeleted is set in the
            // object initializer before the handler is attached, so starting out deleted raises no
            // ChannelAddedRemoved event.
            for (int i = 0; i < 8; i++)
            {
                var channel = new Channel(i + 1) { IsDeleted = true };
                channel.PropertyChanged += Channel_PropertyChanged;
                _channels.Add(channel);
            }
            // Each of the eight channels gets a fixed opaque color by position, which relies on
            // the loop above having created exactly eight entries. These Color changes do raise
            // PropertyChanged, but the handler ignores them.
            _channels[0].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 35,
                G = 87,
                B = 137,
            };
            _channels[1].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 76,
                G = 175,
                B = 80,
            };
            _channels[2].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 22,
                G = 160,
                B = 192,
            };
            _channels[3].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 224,
                G = 26,
                B = 79,
            };
            _channels[4].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 255,
                G = 152,
                B = 0,
            };
            _channels[5].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 75,
                G = 63,
                B = 114,
            };
            _channels[6].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 56,
                G = 104,
                B = 106,
            };
            _channels[7].Color = new System.Windows.Media.Color()
            {
                A = 255,
                R = 230,
                G = 194,
                B = 41,
            };
            // The ReadOnlyCollection wraps _channels rather than copying it, so callers see the
            // same list but cannot add or remove entries.
            Channels = new ReadOnlyCollection<Channel>(_channels);
            for (int i = 0; i < 4; i++)
            {
                // Group numbers run from 1 to 4.
                _groups.Add(new ChannelGroup(i + 1));
            }

            Groups = new ReadOnlyCollection<ChannelGroup>(_groups);
        }
        public ReadOnlyCollection<Channel> Channels
        {
            get => _readOnlyChannels;
            private set
            {
                // Assigning the same reference is a no-op. GroupsAndChannels is notified too
                // because it is derived from this collection.
                if (Equals(_readOnlyChannels, value))
                    return;
                _readOnlyChannels = value;
                RaisePropertyChanged(nameof(GroupsAndChannels));
                RaisePropertyChanged(nameof(Channels));
            }
        }

        public ReadOnlyCollection<ChannelGroup> Groups
        {
            get => _readOnlyGroups;
            private set
            {
                if (Equals(_readOnlyGroups, value))
                    return;
                _readOnlyGroups = value;
                RaisePropertyChanged(nameof(GroupsAndChannels));
                RaisePropertyChanged(nameof(Groups));
            }
        }
        /// <summary>
        /// Channels come first, then groups. Union drops duplicates by default equality, and the
        /// sequence is rebuilt on each enumeration.
        /// </summary>
        public IEnumerable<IYAxis> GroupsAndChannels => Channels.OfType<IYAxis>().Union(Groups);
        public event System.EventHandler<ChannelAddedRemovedEventArgs> ChannelAddedRemoved;

        private void RaiseChannelAddedRemoved(ChannelAddedRemovedEventArgs args)
        {
            ChannelAddedRemoved?.Invoke(this, args);
        }

        private void Channel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsDeleted changes matter here. Color and other property changes are ignored.
            if (e.PropertyName != nameof(Channel.IsDeleted)) return;
            var channel = (Channel) sender;
            RaiseChannelAddedRemoved(new ChannelAddedRemovedEventArgs(channel));
        }
        private readonly List<Channel> _channels = new List<Channel>();
        private readonly List<ChannelGroup> _groups = new List<ChannelGroup>();
        private ReadOnlyCollection<Channel> _readOnlyChannels;
        private ReadOnlyCollection<ChannelGroup> _readOnlyGroups;
    }
}
