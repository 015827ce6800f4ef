using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The scope's fixed channels and groups.
    /// </summary>
    public interface IChannelsOwner
    {
        ReadOnlyCollection<Channel> Channels { get; }
        ReadOnlyCollection<ChannelGroup> Groups { get; }
        IEnumerable<IYAxis> GroupsAndChannels { get; }
    }

    /// <summary>
    /// Raised when a channel's IsDeleted flag changes.
    /// </summary>
    public interface IChannelAddedRemovedNotifier
    {
        event EventHandler<ChannelAddedRemovedEventArgs> ChannelAddedRemoved;
    }

    /// <summary>
    /// Raised after a channel has moved into, out of or between groups.
    /// </summary>
    public interface IGroupChangedNotifier
    {
        event EventHandler<GroupChangeEventArgs> GroupChanged;
    }
}
