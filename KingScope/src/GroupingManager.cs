/*
 * Carries out the group moves that channels request. It subscribes to every channel's request
 * event at construction, removes the channel from its old group, adds it to the new one, and then
 * republishes the same args as GroupChanged.
 */
using System;

namespace RennoLix.KINGSTAR.Scope
{
    public class GroupingManager:IGroupChangedNotifier
    {
        public GroupingManager(IChannelsOwner channelsOwner)
        {
            _channelsOwner = channelsOwner;
            foreach (var channel in _channelsOwner.Channels)
            {
                channel.ChannelGroupChangeNeeded += OnChannelGroupChangeNeeded;
            }
        }
        private void OnChannelGroupChangeNeeded(object sender, GroupChangeEventArgs e)
        {
            // Removal runs before addition, so listeners on GroupChanged see both groups already
            // updated. A group that does not implement IChannelGroupEditable makes the cast throw.
            if (e.OriginalGroup != null)
            {
                ((IChannelGroupEditable) e.OriginalGroup).RemoveChannel(e.Channel, GetType());
            }
            if (e.NewGroup != null)
            {
                ((IChannelGroupEditable)e.NewGroup).AddChannel(e.Channel, GetType());
            }
            RaiseGroupChanged(e);
        }

        public event EventHandler<GroupChangeEventArgs> GroupChanged;
        private void RaiseGroupChanged(GroupChangeEventArgs args)
        {
            GroupChanged?.Invoke(this, args);
        }

        private readonly IChannelsOwner _channelsOwner;
    }
}
