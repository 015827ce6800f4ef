/*
 * Describes one channel moving into, out of, or between channel groups, and derives the kind of
 * move from which side is null.
 */
using System;

namespace RennoLix.KINGSTAR.Scope
{
    public class GroupChangeEventArgs
    {
        public GroupChangeEventArgs(IChannelGroup originalGroup, IChannelGroup newGroup, Channel channel)
        {
            // Two nulls are also the same reference, so a move with no group on either side is
            // rejected.
            if (ReferenceEquals(originalGroup, newGroup))
                throw new InvalidOperationException("originalGroup and newGroup should not be the same");
            if ((object)channel == null)
                throw new ArgumentNullException("channel is null");

            OriginalGroup = originalGroup;
            NewGroup = newGroup;
            Channel = channel;

            // Example: null to G1 is AddedToGroup, G1 to null is RemovedFromGroup, and G1 to G2 is
            // a switch.
            if (OriginalGroup == null)
                Type = GroupChangeType.AddedToGroup;
            else if (NewGroup == null)
                Type = GroupChangeType.RemovedFromGroup;
            else
                Type = GroupChangeType.SwtichedToAnotherGroup;
        }
        public Channel Channel { get; }
        public IChannelGroup OriginalGroup { get; }
        public IChannelGroup NewGroup { get; }
        public GroupChangeType Type { get; }
    }
}
