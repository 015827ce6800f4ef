/*
 * Turns scope channels into the runtime log request. GetLogParam maps each channel through
 * GetLogChannel, keeping list order, and packs the array with the trigger settings and duration.
 * GetLogChannel copies the data type, offset and variable, and takes the source from getLogSource.
 * getLogSource throws NotSupportedException for an unlisted log type or for an IO channel that is
 * neither digital inputs nor digital outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RennoLix.KINGSTAR.Base;

using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Channel 정보를 KLogChannel 로 변환합니다.
    /// </summary>
    public static class KLogHelper
    {
        /// <summary>
        /// Builds the runtime log request in the order of the given channels.
        /// </summary>
        public static RuntimeLogParam GetLogParam
        (
            List<Channel> channels,
            Channel triggerChannel,
            double? triggerValue,
            KsLogTriggerType? triggerType,
            int logDurationInSecond
        )
        {

            var klogChannels = new List<KsLogChannel>();
            foreach (var channel in channels)
            {
                // If any channel's source is unsupported, the exception leaves GetLogParam and no
                // request is built.
                klogChannels.Add(GetLogChannel(channel));
            }

            // A trigger channel that is null or not in the list gives IndexOf -1, which becomes 0,
            // the first channel. A null trigger value gives 0 and a null type gives the enum
            // default. A duration of 0 stays 0; any other duration gets 0.5 added, so 10 becomes
            // 10.5.
            return new RuntimeLogParam(
                channels.Count(),
                klogChannels.ToArray(),
                Math.Max(0, channels.IndexOf(triggerChannel)),
                triggerValue != null ? triggerValue.Value : 0,
                triggerType != null ? triggerType.Value : default(KsLogTriggerType),
                logDurationInSecond == 0 ? 0 : logDurationInSecond + 0.5);
        }

        public static KsLogChannel GetLogChannel(Channel channel)
        {
            var result = new KsLogChannel()
            {
                DataType = channel.LogDataType,
                Offset = channel.IoOffset,
                Source = getLogSource(channel),
                Variable = channel.Variable
            };

            // User variables are addressed by handle, all other sources by index.
            if (result.Source == KsLogSource.logUser)
                result.SourceHandle = channel.UserVariableId;
            else
                result.Index = channel.Index;

            return result;
        }

        private static KsLogSource getLogSource(Channel channel)
        {
            switch (channel.LogType)
            {
                case LogType.Axis:
                    return KsLogSource.logAxis;
                case LogType.IO:
                    // An IO channel must be an actual input or an actual output; any other
                    // variable throws.
                    if (channel.Variable == KsLogVariable.logDigitalInputs)
                    {
                        return KsLogSource.logInput;
                    }
                    else if (channel.Variable == KsLogVariable.logDigitalOutputs)
                    {
                        return KsLogSource.logOutput;
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                case LogType.UserVariable:
                    return KsLogSource.logUser;
                // Any LogType other than Axis, IO or UserVariable throws.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
