/*
 * Plain parameter holders for a log run. ScopeLogParams carries the run's choices into KLogger,
 * ChartUpdateInfo holds the interval sizing KLogger derives, ChartUpdateParam holds the update
 * tuning values, and RuntimeLogParam holds the arguments KLogger passes to the API's Log call.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.Scope
{
    public class ScopeLogParams
    {
        public IList<Channel> Channels { get; set; }

        public Channel TriggerChannel { get; set; }

        public double? TriggerValue { get; set; }

        public KsLogTriggerType? TriggerType { get; set; }

        public bool ClearChartBeforeLog { get; set; }

        public int CycleTimeMicrosecond { get; set; }

        /// <summary>
        /// A value of 0 makes KLogger log until stopped; any other value limits the run to one
        /// screen of updates.
        /// </summary>
        public int LogDurationSeconds { get; set; }

        public int XAxisSeconds { get; set; }
    }

    public class ChartUpdateInfo
    {
        public ChartUpdateInfo(int cyclesForInterval, int allowedDriftInterval, int updateCountNeededForXAxis, int xAxisCyclesCapacity)
        {
            CyclesForInterval = cyclesForInterval;
            UpdateCountNeededForXAxis = updateCountNeededForXAxis;
            XAxisCyclesCapacity = xAxisCyclesCapacity;

            // The head and tail sections each span half the allowed drift intervals, rounded down:
            // 100 cycles with a drift of 5 give 200, so the tail starts at 5999800, and a drift of
            // 1 gives 0.
            var sectionCyclesCount = cyclesForInterval * (allowedDriftInterval / 2);
            LogBufferHeadSectionEndIndex = sectionCyclesCount;
            LogBufferTailSectionStartIndex = 6000000 - sectionCyclesCount;
        }

        public int CyclesForInterval { get; }

        public int UpdateCountNeededForXAxis { get; }

        public int XAxisCyclesCapacity { get; } //scope 화면의 전체 x축(cycle)의 개수. CycleForInterval (* UpdateCountNeededForXAxis)

        public int LogBufferTailSectionStartIndex { get; }

        public int LogBufferHeadSectionEndIndex { get; }
    }

    public class ChartUpdateParam
    {
        public int CHART_UPDATE_INTERVAL_IN_MS { get; set; }

        public int MAX_INTERVAL_WAITED_FOR_LOG_DATA { get; set; }

        public int ALLOWED_DRIFT_INTERVAL_COUNT { get; set; }
    }

    public class RuntimeLogParam
    {
        public RuntimeLogParam
        (
            int lengthArg,
            KsLogChannel[] channelsArg,
            int triggerChannelArg,
            double triggerValueArg,
            KsLogTriggerType triggerTypeArg,
            double durationArg)

        {
            length = lengthArg;
            channels = channelsArg;
            triggerChannel = triggerChannelArg;
            triggerValue = triggerValueArg;
            triggerType = triggerTypeArg;
            duration = durationArg;
        }

        public int length { get; set; }

        public KsLogChannel[] channels { get; set; }

        public int triggerChannel { get; set; }

        public double triggerValue { get; set; }

        public KsLogTriggerType triggerType { get; set; }

        public double duration { get; set; }
    }
}
