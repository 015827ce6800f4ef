/*
 * Adapts a LogParam to IApi.Log by passing along five of its values, leaving out length.
 */
using RennoLix.KINGSTAR.Base.Api;

namespace KScope
{
    public static class KsExtensions
    {
        public static KsCommandStatus<int> Log2(this IApi api, LogParam param)
        {
            return api.Log(param.channels, param.triggerChannel, param.triggerValue, param.triggerType, param.duration);
        }
    }
}
