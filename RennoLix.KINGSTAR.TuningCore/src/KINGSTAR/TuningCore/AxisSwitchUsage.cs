using System.Collections.Generic;
using System.Linq;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The axes that use a module's inputs as their negative limit, positive limit or home switch.
    /// </summary>
    public class AxisSwitchUsage
    {
        public AxisSwitchUsage(List<IAxisConfig> negativeLimitAxes, List<IAxisConfig> positiveLimitAxes, List<IAxisConfig> homeSwitchAxes)
        {
            NegativeLimitAxes = negativeLimitAxes;
            PositiveLimitAxes = positiveLimitAxes;
            HomeSwitchAxes = homeSwitchAxes;
        }

        public List<IAxisConfig> NegativeLimitAxes { get; }
        public List<IAxisConfig> PositiveLimitAxes { get; }
        public List<IAxisConfig> HomeSwitchAxes { get; }

        public bool IsUsed => NegativeLimitAxes.Any() || PositiveLimitAxes.Any() || HomeSwitchAxes.Any();

        /// <summary>
        /// One line per axis and switch, e.g. "Axis1: minimum limit switch".
        /// </summary>
        public string GetUsageMessage()
        {
            var lines = new List<string> { LAN.THE_INPUTS_OF_THE_DEVICE_ARE_USED_AS_SWITCHES_FOR_THE_FOLLOWING_AXES };
            lines.AddRange(NegativeLimitAxes.Select(a => $"{a.Name.ConfigValue}: {LAN.MINIMUM_LIMIT_SWITCH_LOWER_CASE}"));
            lines.AddRange(PositiveLimitAxes.Select(a => $"{a.Name.ConfigValue}: {LAN.MAXIMUM_LIMIT_SWITCH_LOWER_CASE}"));
            lines.AddRange(HomeSwitchAxes.Select(a => $"{a.Name.ConfigValue}: {LAN.HOME_SWITCH_LOWER_CASE}"));
            return string.Join(System.Environment.NewLine, lines);
        }
    }
}
