using KsLanguage;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Where a channel's samples come from.
    /// </summary>
    public enum LogType
    {
        Axis,
        IO,
        UserVariable
    }

    public static class LogTypeExtensions
    {
        public static string ToTranslation(this LogType value)
        {
            switch (value)
            {
                case LogType.Axis:
                    return LAN.AXIS;
                case LogType.IO:
                    return LAN.IO;
                default:
                    return LAN.USER_VARIABLE;
            }
        }

        public static BindingItem ToBindingItem(this LogType value)
        {
            return new BindingItem { Text = value.ToTranslation(), Value = value };
        }

        /// <summary>
        /// A channel as a trigger choice: its id and what it shows, with the channel as the value.
        /// </summary>
        public static BindingItem ToBindingItem(this Channel channel)
        {
            return new BindingItem { Text = $"{channel.Id} {channel.ChannelDisplay}", Value = channel };
        }
    }
}
