/*
 * Bundles the arguments for one logging request: the channels to record, a trigger channel, a
 * trigger value and a trigger type, a duration and a length. Every value is set by the constructor
 * and can be changed later.
 */
using RennoLix.KINGSTAR.Base;

namespace KScope
{
    public class LogParam
    {
        public LogParam(int lengthArg, KsLogChannel[] channelsArg, int triggerChannelArg, double triggerValueArg, KsLogTriggerType triggerTypeArg, double durationArg)
        {
            length = lengthArg;
            channels = channelsArg;
            triggerChannel = triggerChannelArg;
            triggerValue = triggerValueArg;
            triggerType = triggerTypeArg;
            duration = durationArg;
        }

        /// <summary>
        /// Log2 in KsExtensions does not pass this value to IApi.Log.
        /// </summary>
        public int length { get; set; }
        public KsLogChannel[] channels { get; set; }
        public int triggerChannel { get; set; }
        public double triggerValue { get; set; }
        public KsLogTriggerType triggerType { get; set; }
        public double duration { get; set; }
    }
}
