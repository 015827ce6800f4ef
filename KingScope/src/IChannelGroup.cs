using System;
using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// A group of channels drawn on one shared y-axis.
    /// </summary>
    public interface IChannelGroup : IYAxis
    {
        ReadOnlyObservableCollection<Channel> Channels { get; }
        bool IsEmpty { get; }
        bool IsEmptyZommPanTargetGroup { get; }
        string YAxisTitle { get; }
    }

    /// <summary>
    /// Membership changes of a group; the group accepts them only from the caller type it names.
    /// </summary>
    public interface IChannelGroupEditable : IChannelGroup
    {
        void AddChannel(Channel channel, Type callerType);
        void RemoveChannel(Channel channel, Type callerType);
    }

    public enum GroupChangeType
    {
        AddedToGroup,
        RemovedFromGroup,
        SwtichedToAnotherGroup
    }

    /// <summary>
    /// The group a channel is put in by the channel editor; NA (0) is no group, One to Four are
    /// the owner's groups 1 to 4.
    /// </summary>
    public enum ChannelGroupId
    {
        NA = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4
    }
}
