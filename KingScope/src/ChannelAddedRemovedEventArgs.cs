/*
 * Holds the channel whose IsDeleted state changed when the add/remove event fires.
 */
namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelAddedRemovedEventArgs
    {
        public ChannelAddedRemovedEventArgs(Channel channel)
        {
            Channel = channel;
        }
        public Channel Channel { get; }
    }
}
