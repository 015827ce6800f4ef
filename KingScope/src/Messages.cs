namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Sent by a channel's add or edit command; the main window opens the channel editor for it.
    /// </summary>
    public class AddingOrEditingChannelMessage
    {
        public AddingOrEditingChannelMessage(Channel channel, bool isAdding)
        {
            Channel = channel;
            IsAdding = isAdding;
        }

        public Channel Channel { get; }
        public bool IsAdding { get; }
    }

    /// <summary>
    /// Sent when the main window closes; running loops stop on it.
    /// </summary>
    public class MainWindowClosingMessage
    {
    }

    /// <summary>
    /// Sent when the EtherCAT link reaches Op.
    /// </summary>
    public class EthercatConnected
    {
    }

    /// <summary>
    /// Sent when the EtherCAT link leaves Op or the runtime connection is lost.
    /// </summary>
    public class EthercatDisconnected
    {
    }

    /// <summary>
    /// Sent when the user variables read from the runtime differ from the ones cached.
    /// </summary>
    public class UserVariablesChangedMessage
    {
    }
}
