/*
 * Polls a running log command until it has recorded enough cycles for the next chart interval, the
 * command stops, or the wait limit is reached. It returns true only when the data is ready.
 */
using System.Reflection;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Api;
using log4net;

namespace RennoLix.KINGSTAR.Scope
{
    public static class LogDataWaiter
    {
        public static async Task<bool> WaitUntilLogDataReady(int cyclesRead, ChartUpdateInfo chartUpdateInfo,
            ChartUpdateParam chartUpdateParam, KsCommandStatus<int> logCommand, IApi api)
        {

            int waitCount = 0;
            // Example: cyclesRead 1000 and CyclesForInterval 200 mean waiting until InSyncLatch
            // reaches 1200.
            int expectedCycles = cyclesRead + chartUpdateInfo.CyclesForInterval;
            // Wait until log data is ready including head and tail data.
            System.Func<bool> isStillNeedWaiting = expectedCycles < chartUpdateInfo.LogBufferTailSectionStartIndex
                ? (System.Func<bool>)(() => logCommand.Active && logCommand.InSyncLatch < expectedCycles)
                : () => logCommand.Active && logCommand.InSyncLatch < expectedCycles
                        && logCommand.InSyncLatch > chartUpdateInfo.LogBufferHeadSectionEndIndex;

            // When expectedCycles is at or past the tail section start, waiting also ends once
            // InSyncLatch is at or below the head section end index. Each pass refreshes the
            // command status after one update interval.
            while (isStillNeedWaiting())
            {
                await Task.Delay(chartUpdateParam.CHART_UPDATE_INTERVAL_IN_MS);
                api.GetCommandStatus(logCommand);

                // The counter goes past the limit only on a timeout, and that is how the check
                // below tells a timeout apart from success.
                if (++waitCount > chartUpdateParam.MAX_INTERVAL_WAITED_FOR_LOG_DATA)
                    break; // Timeout, no data
            }
            // The abort check comes first, so a stopped log reports an abort even if it also hit
            // the limit.
            if (!logCommand.Active)
            {
                _logger.Error("Log aborted");
                return false;
            }

            if (waitCount > chartUpdateParam.MAX_INTERVAL_WAITED_FOR_LOG_DATA)
            {
                _logger.Error($"Wait for log data timeout. cyclesLogged: {logCommand.InSyncLatch}, expectedCycles: {expectedCycles}");
                return false;
            }

            return true;
        }

        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
