/*
 * Streams a running log into the chart in fixed-size intervals. LogAndDraw builds the log
 * parameters, restarts the log through the API, and sizes its intervals from the cycle time and
 * the x-axis length. It then prepares typed per-channel buffers and chart series and waits for the
 * log to become active. Each loop pass waits for the next interval, reads it, converts each
 * channel's 8-byte slots into its typed array, and appends or updates points, with x wrapping to 0
 * each screen. The shared _continueLog flag is checked at every wait and pass, and both the early
 * stop and the loop's end abort the log command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using log4net;

using GalaSoft.MvvmLight;

using KsLanguage;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa.Api;

using SciChart.Charting.Model.DataSeries;
using SciChart.Charting;
using SciChart.Data.Model;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.HistoryManagers;

namespace RennoLix.KINGSTAR.Scope
{
    public class KLogger : ViewModelBase, IKLogger
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IApi _api;
        private readonly Api _uaApi;
        private readonly ILoggableChart _chart;
        private readonly ChartUpdateParam _chartUpdateParam;

        /// <summary>
        /// This stop request is shared between the drawing loop and whoever calls
        /// SetContinueLogFlagToFalse. LogAndDraw sets it to true on entry, so a clear made before
        /// that entry is overwritten, while a clear made after it ends the wait or the loop at
        /// their next check.
        /// </summary>
        private bool _continueLog;

        public KLogger(IApi api, ILoggableChart chart, ChartUpdateParam chartUpdateParam)
        {
            _api = api;
            // The cast throws InvalidCastException here when the IApi passed in is any other
            // implementation; readAndDrawForInterval calls ReadLogData through this reference.
            _uaApi = (Api)api; //only on pc
            _chart = chart;
            _chartUpdateParam = chartUpdateParam;
        }

        public void SetContinueLogFlagToFalse()
        {
            _continueLog = false; //should be set before call, async issue.
        }

        public async Task LogAndDraw(ScopeLogParams scopeLogParams)
        {
            _continueLog = true;

            // Deleted channels are dropped, and this list's order must match logParams.channels
            // because initChartForLogging pairs the two by index.
            var activeChannels = scopeLogParams.Channels.Where(d => !d.IsDeleted).ToList();
            var logParams = KLogHelper.GetLogParam(
                activeChannels,
                scopeLogParams.TriggerChannel,
                scopeLogParams.TriggerValue,
                scopeLogParams.TriggerType,
                scopeLogParams.LogDurationSeconds);
                
            // Stopping first keeps the new Log call from overlapping an earlier run; the pauses
            // after it total 115 ms normally and 100 ms under unit tests.
            _api.StopLog();
            await Task.Delay(100); //give cpu to support cpus
            if (!KDebugger.IsUnitTesting)
            {
                await Task.Delay(15); //give cpu to support cpus
            }

            // The returned status object is the handle for this run: it is polled until active,
            // passed to the data waiter each pass and finally aborted.
            var logCommand = _api.Log(
                logParams.channels,
                logParams.triggerChannel,
                logParams.triggerValue,
                logParams.triggerType,
                logParams.duration);

            // Holds the loop's sizing: cycles per interval, intervals per screen and screen width
            // in cycles.
            var chartUpdateInfo = getChartUpdateInfo(scopeLogParams);

            List<ChannelInfo> channelInfos;
            int[] xBuffer;
            List<object> yBuffers;
            List<XyDataSeriesExt> seriesList;
            // The chart and buffers are prepared before the wait, so clearing and axis setup
            // happen while a trigger is still pending.
            initChartForLogging(scopeLogParams, activeChannels, logParams, chartUpdateInfo, out channelInfos, out xBuffer, out yBuffers, out seriesList);
            await waitUntilLogIsActive(logParams.triggerType, logCommand);

            // A stop during the wait ends the run here: the command is aborted and nothing is
            // drawn.
            if (!_continueLog)
            {
                disableMcLog(logCommand);
                return;
            }

            var currentX = 0;
            var cyclesRead = 0;

            // When LogDurationSeconds is 0, the loop runs until a stop or a failed data wait. Any
            // other duration limits it to exactly one screen, for example 50 updates when
            // UpdateCountNeededForXAxis is 50.
            for (int updateCount = 1; scopeLogParams.LogDurationSeconds == 0 || updateCount <= chartUpdateInfo.UpdateCountNeededForXAxis; updateCount++)
            {
                if (!_continueLog)
                {
                    break;
                }

                // With 50 updates per screen, currentX returns to 0 on updates 1, 51, 101 and so
                // on, so each screen is drawn over the same x values.
                if (updateCount % chartUpdateInfo.UpdateCountNeededForXAxis == 1) //하나의 화면(xaxis)에 걸리는 update 횟수 만큼이 지나면 currentX를 origin으로 바꿈
                {
                    currentX = 0;
                }

                // The read position wraps to 0 at 6000000. CyclesForInterval is a divisor of
                // 6000000 taken from LogMemoryInfo, so the position lands on that value exactly
                // instead of stepping past it.
                if (cyclesRead == 6000000)
                {
                    cyclesRead = 0;
                }

                if (!KDebugger.IsUnitTesting)
                {
                    // Outside unit tests, each pass first waits until this interval's data is
                    // ready; a false result ends the loop and leads to the abort below.
                    if (!await LogDataWaiter.WaitUntilLogDataReady(cyclesRead, chartUpdateInfo, _chartUpdateParam, logCommand, _api))
                    {
                        break;
                    }
                }

                using (_chart.Suspendable.SuspendUpdates()) //plot된 데이터를 화면에서 보이지 않게 화면을 Hide시킨 상태에서 갱신하고 다시 Hide된 화면에서 다시 보이게 함.
                {
                    // Y ranges are set only from the first interval. With ClearChartBeforeLog the
                    // series were emptied, so the first screen appends points and later screens
                    // update them in place: updates 1 to 50 append, and 51 onward update. Without
                    // clearing, points are always updated in place.
                    readAndDrawForInterval(
                        isUpdateYAxesRange: updateCount == 1,
                        isUpdateChartPoints: scopeLogParams.ClearChartBeforeLog ? updateCount > chartUpdateInfo.UpdateCountNeededForXAxis : true,
                        xBuffer: xBuffer,
                        yBuffers: yBuffers,
                        channels: channelInfos,
                        seriesList: seriesList,
                        pointCountInInterval: chartUpdateInfo.CyclesForInterval,
                        pointToRead: cyclesRead,
                        currentX: ref currentX);
                }

                // The position advances even when the read returned no data, so a missing interval
                // is skipped rather than retried.
                cyclesRead += chartUpdateInfo.CyclesForInterval;
            }

            // This line is reached whether the loop ended by duration, by a stop request or by a
            // failed wait.
            disableMcLog(logCommand);
        }

        /// <summary>
        /// Builds the per-run state the loop reuses: ChannelInfo pairs, one x buffer and one typed
        /// y array per channel, each one interval long, and the chart series matched to each
        /// channel. It also clears old points when asked, and sets the x-axis title and range to
        /// one screen of cycles.
        /// </summary>
        private void initChartForLogging
        (
            ScopeLogParams param,
            List<Channel> channels,
            RuntimeLogParam logParams,
            ChartUpdateInfo updateInfo,
            out List<ChannelInfo> channelInfos,
            out int[] xBuffer,
            out List<object> yBuffers,
            out List<XyDataSeriesExt> seriesList
        )
        {
            channelInfos = new List<ChannelInfo>();
            // Pairs by position, so logParams.channels must hold at least as many entries as
            // channels, in the same order.
            for (var i = 0; i < channels.Count; i++)
            {
                channelInfos.Add(new ChannelInfo(logParams.channels[i], channels[i]));
            }

            xBuffer = new int[updateInfo.CyclesForInterval];

            yBuffers = new List<object>();
            initYBuffers(channelInfos, updateInfo.CyclesForInterval, yBuffers);

            // SingleOrDefault yields null for a channel with no series and throws
            // InvalidOperationException if two series share the channel.
            seriesList = channelInfos
            .Select
            (
                info => _chart.DataSeriesList.SingleOrDefault(series => series.Channel == info.ScopeChannel)
            )
            .ToList();

            if (param.ClearChartBeforeLog)
            {
                // Zoom history and every matched series are emptied, so the first screen starts
                // with no points; this is why LogAndDraw appends during that screen.
                _chart.ZoomHistoryManager.ClearHistory();

                foreach (var s in seriesList)
                {
                    s.InnerSeries.Clear();
                }
            }

            ((IAxisCore)_chart.XAxis).AxisTitle = LAN.CYCLE + " (" + CycleTimeHelper.GetTimeLengthTranslatedText(param.CycleTimeMicrosecond) + ")";
            ((IAxisParams)_chart.XAxis).VisibleRange = new DoubleRange(0, updateInfo.XAxisCyclesCapacity);
            _chart.XAxisDataRange = new DoubleRange(0, updateInfo.XAxisCyclesCapacity);

            _chart.ZoomHistoryManager.SaveLatestRange(new AxisKey(_chart.XAxis), ((IAxisParams)_chart.XAxis).VisibleRange); //back up orignal range to history before update
            _chart.ZoomHistoryManager.PushAll();

        }

        /// <summary>
        /// Converts the update interval from milliseconds to microseconds and divides by the cycle
        /// time, rounding to nearest: 100 ms at 1000 µs gives 100 cycles, and at 300 µs 333.3
        /// rounds to 333.
        /// </summary>
        private int getEcatCyclesInChartUpdateInterval(int cycleTimeMicrosecond)
        {
            return (int)Math.Round((_chartUpdateParam.CHART_UPDATE_INTERVAL_IN_MS * 1000d) / cycleTimeMicrosecond);
        }

        private ChartUpdateInfo getChartUpdateInfo(ScopeLogParams param)
        {
            var ecatCyclesInChartUpdateInterval = getEcatCyclesInChartUpdateInterval(param.CycleTimeMicrosecond);
            // The divisor table is ascending, so Last picks the largest divisor of 6000000 not
            // above the count: 333 gives 320 and 100 stays 100. If the count rounds to 0, no
            // divisor matches and Last throws InvalidOperationException.
            var cyclesForInterval = LogMemoryInfo.FACTOR_OF_MAX_LOG_MEMORY_CYCLES_FOR_UNLIMITED_LOG
                .Last(d => ecatCyclesInChartUpdateInterval >= d);

            // At 300 µs, 320 cycles span 96000 µs; a 5 s axis then needs ceil(52.08) = 53 updates
            // and holds 53 × 320 = 16960 cycles.
            var intervalTimeInMicrosecond = cyclesForInterval * param.CycleTimeMicrosecond;
            var updateCountNeededForXAxis = getRequiredUpdateCount(param.XAxisSeconds, intervalTimeInMicrosecond);
            var xAxisCyclesCapacity = updateCountNeededForXAxis * cyclesForInterval;

            return new ChartUpdateInfo(
                cyclesForInterval,
                _chartUpdateParam.ALLOWED_DRIFT_INTERVAL_COUNT,
                updateCountNeededForXAxis,
                xAxisCyclesCapacity);
        }

        /// <summary>
        /// Rounds up so one screen covers at least the requested seconds; the 1000d factor makes
        /// the division floating point.
        /// </summary>
        private static int getRequiredUpdateCount(int xAxisSeconds, int intervalTimeInMicrosecond)
        {
            return (int)Math.Ceiling((xAxisSeconds * 1000 * 1000d) / intervalTimeInMicrosecond);
        }

        private void disableMcLog(KsCommandStatus commandStatus)
        {
            _api.AbortCommand(commandStatus);
        }

        /// <summary>
        /// 원하는것 : KS 에서 실제로 로그가 되기 시작하는 시점까지 기다린다. 
        /// </summary>
        private async Task waitUntilLogIsActive(KsLogTriggerType triggerType, KsCommandStatus<int> logCommandStatus)
        {
            // The waiting-for-trigger flag is shown only for triggered logs, and it is cleared at
            // the end whichever branch ran.
            if (triggerType != KsLogTriggerType.logImmediately)
            {
                _chart.IsWaitingForTrigger = true;
            }

            if (KDebugger.IsUnitTesting)
            {
                await Task.Delay(1);
            }
            else if (AppConfig.SkipInitKS == false)
            {
                // While the controller is in use, the status is refreshed every 50 ms until the
                // command reports Active or a stop is requested; nothing else ends this loop.
                while (!logCommandStatus.Active && _continueLog)
                {
                    _api.GetCommandStatus(logCommandStatus);
                    await Task.Delay(50);
                }
            }
            else if (triggerType != KsLogTriggerType.logImmediately)
            {
                // When AppConfig.SkipInitKS is true, a triggered log just pauses up to 7 × 50 =
                // 350 ms, checking for a stop at each step; an immediate log does not wait at all.
                for (int i = 0; i < 7; i++)
                {
                    if (!_continueLog)//stop button pressed
                    {
                        break;
                    }

                    await Task.Delay(50);
                }
            }

            if (triggerType != KsLogTriggerType.logImmediately)
            {
                _chart.IsWaitingForTrigger = false;
            }
        }

        /// <summary>
        /// 1) read log data and store to y-Buffer
        /// 2) update x-axis data range
        /// 3) updateXYBufferToChart / AppendXYBufferToChart
        /// </summary>
        private void readAndDrawForInterval
        (
            bool isUpdateYAxesRange,
            bool isUpdateChartPoints,
            int[] xBuffer,
            List<object> yBuffers,
            List<ChannelInfo> channels,
            List<XyDataSeriesExt> seriesList,
            int pointCountInInterval,
            int pointToRead,
            ref int currentX
        )
        {
            // Requests points from pointToRead to pointToRead + pointCountInInterval for every
            // channel. A null Value returns before any buffer, currentX or CurrentCycle changes,
            // while the caller still advances its read position.
            var logDataResult = _uaApi.ReadLogData(channels.Count, pointToRead, pointToRead + pointCountInInterval);
            var logData = logDataResult.Value;

            if (logData == null)
            {
                return;
            }

            // Filling point by point writes every channel's typed array at the same index. The x
            // values continue from currentX across calls until LogAndDraw resets it.
            for (int pointIdx = 0; pointIdx < pointCountInInterval; pointIdx++)
            {
                for (int channelIdx = 0; channelIdx < channels.Count; channelIdx++)
                {
                    var channelData = logData.Data[channelIdx];
                    // Each point takes an 8-byte slot in each channel's byte array whatever the
                    // channel's type, so point 3 starts at byte 24.
                    var dataIdx = pointIdx * 8; //64 bit
                    writeToBuffer(yBuffers[channelIdx], channels[channelIdx].DataType, channels[channelIdx].SciChartDataType, pointIdx, channelData, dataIdx);
                }
                xBuffer[pointIdx] = currentX;
                currentX++;
            }

            if (isUpdateYAxesRange)
            {
                updateYAxesRange(yBuffers, channels, pointCountInInterval);
            }

            // seriesList, yBuffers and channels share indices, so series idx is fed from y array
            // idx.
            for (int idx = 0; idx < seriesList.Count; idx++)
            {
                var series = seriesList[idx];

                if (isUpdateChartPoints)
                {
                    updateFromBuffer(xBuffer, yBuffers, idx, series);
                }
                else
                {
                    appendFromBuffer(xBuffer, yBuffers, idx, series);
                }
            }
            // CurrentCycle is the last x written: after 320 points starting from 0, it is 319.
            _chart.CurrentCycle = currentX - 1;
        }

        /// <summary>
        /// Sets each channel's y range from only the first and last points of the interval, not
        /// from every point.
        /// </summary>
        private void updateYAxesRange(List<object> yBuffers, List<ChannelInfo> channels, int pointCountInInterval)
        {
            for (int idx = 0; idx < channels.Count; idx++)
            {
                var channelInfo = channels[idx];
                var yAxis = _chart.GetYAxis(channelInfo.ScopeChannel);
                
                var firstPointVal = getValueFromBuffer(yBuffers[idx], channelInfo.SciChartDataType, 0);
                var lastPointVal = getValueFromBuffer(yBuffers[idx], channelInfo.SciChartDataType, pointCountInInterval - 1);
                var maxYValue = Math.Max(firstPointVal, lastPointVal);
                var minYValue = Math.Min(firstPointVal, lastPointVal);

                // While the axis still shows its default range, the new range pads twice the
                // spread on each side: a first value of 10 and a last of 20 give -10 to 40. Equal
                // values give a zero-height range.
                var marginValue = (maxYValue - minYValue) * 2;

                if (((Range<double>)yAxis.VisibleRange).Min == SciChartVM.Y_AXIS_DEFAULT_MIN_MAX &&
                    ((Range<double>)yAxis.VisibleRange).Max == SciChartVM.Y_AXIS_DEFAULT_MIN_MAX)
                {
                    yAxis.VisibleRange = new DoubleRange(minYValue - marginValue, maxYValue + marginValue);
                }
                else
                {
                    // Otherwise the existing range is only widened to include the two values,
                    // never narrowed.
                    yAxis.VisibleRange = new DoubleRange(
                        Math.Min(((Range<double>)yAxis.VisibleRange).Min, minYValue), 
                        Math.Max(((Range<double>)yAxis.VisibleRange).Max, maxYValue));
                }

            }

            // Ranges are saved to history on the main window's chart surface, except under unit
            // tests.
            if (!KDebugger.IsUnitTesting)
            {
                SciChartVM.SaveRangesToHistory(MainWindow.PrimarySciChartSurface); //back up orignal range to history before update
            }
        }

        /// <summary>
        /// Returns the point as a double whatever the array type; long and ulong values above 2^53
        /// lose precision, and types outside these five throw NotSupportedException.
        /// </summary>
        private double getValueFromBuffer(object yBuffer, SciChartNumericDataType bufferType, int pointIdx)
        {
            switch (bufferType)
            {
                case SciChartNumericDataType.Double:
                    return ((double[])yBuffer)[pointIdx];
                case SciChartNumericDataType.Float:
                    return ((float[])yBuffer)[pointIdx];
                case SciChartNumericDataType.Int32:
                    return ((int[])yBuffer)[pointIdx];
                case SciChartNumericDataType.Int64:
                    return ((long[])yBuffer)[pointIdx];
                case SciChartNumericDataType.UInt64:
                    return ((ulong[])yBuffer)[pointIdx];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Converts the point's bytes from the channel's source type to the array's element type.
        /// bufferType must match the array initYBuffers created for that channel, or the cast
        /// throws InvalidCastException.
        /// </summary>
        private static void writeToBuffer(object yBuffer, NumericDataType dataType, SciChartNumericDataType bufferType, int pointIdx, byte[] pointData, int pointDataStartIndex)
        {
            switch (bufferType)
            {
                case SciChartNumericDataType.Double:
                    var doubleData = ByteArrayConverter.ConvertToDouble(pointData, pointDataStartIndex, dataType);
                   ((double[])yBuffer)[pointIdx] = doubleData;
                    break;
                case SciChartNumericDataType.Float:
                    var floatData = ByteArrayConverter.ConvertToFloat(pointData, pointDataStartIndex, dataType);
                    ((float[])yBuffer)[pointIdx] = floatData;
                    break;
                case SciChartNumericDataType.Int32:
                    var intData = ByteArrayConverter.ConvertToInt32(pointData, pointDataStartIndex, dataType);
                    ((int[])yBuffer)[pointIdx] = intData;
                    break;
                case SciChartNumericDataType.Int64:
                    var longData = ByteArrayConverter.ConvertToInt64(pointData, pointDataStartIndex, dataType);
                    ((long[])yBuffer)[pointIdx] = longData;
                    break;
                case SciChartNumericDataType.UInt64:
                    var ulongData = ByteArrayConverter.ConvertToUInt64(pointData, pointDataStartIndex, dataType);
                    ((ulong[])yBuffer)[pointIdx] = ulongData;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Appends the whole interval in one call. The cast uses series.BufferType, which must
        /// agree with the y array's type from ChannelInfo.SciChartDataType; other types add
        /// nothing.
        /// </summary>
        private static void appendFromBuffer(int[] xBuffer, List<object> yBuffers, int idx, XyDataSeriesExt series)
        {
            switch (series.BufferType)
            {
                case SciChartNumericDataType.Double:
                    ((XyDataSeries<int, double>)series.InnerSeries).Append(xBuffer, (double[])yBuffers[idx]);
                    break;
                case SciChartNumericDataType.Float:
                    ((XyDataSeries<int, float>)series.InnerSeries).Append(xBuffer, (float[])yBuffers[idx]);
                    break;
                case SciChartNumericDataType.Int32:
                    ((XyDataSeries<int, int>)series.InnerSeries).Append(xBuffer, (int[])yBuffers[idx]);
                    break;
                case SciChartNumericDataType.Int64:
                    ((XyDataSeries<int, long>)series.InnerSeries).Append(xBuffer, (long[])yBuffers[idx]);
                    break;
                case SciChartNumericDataType.UInt64:
                    ((XyDataSeries<int, ulong>)series.InnerSeries).Append(xBuffer, (ulong[])yBuffers[idx]);
                    break;
            }
        }

        /// <summary>
        /// Calls Update once for each x in the buffer with that point's value, so a later screen's
        /// points go onto the x values already in the series.
        /// </summary>
        private static void updateFromBuffer(int[] xBuffer, List<object> yBuffers, int idx, XyDataSeriesExt series)
        {
            for (int i = 0; i < xBuffer.Length; i++)
            {
                switch (series.BufferType)
                {
                    case SciChartNumericDataType.Double:
                        ((XyDataSeries<int, double>)series.InnerSeries).Update(xBuffer[i], ((double[])yBuffers[idx])[i]);
                        break;
                    case SciChartNumericDataType.Float:
                        ((XyDataSeries<int, float>)series.InnerSeries).Update(xBuffer[i], ((float[])yBuffers[idx])[i]);
                        break;
                    case SciChartNumericDataType.Int32:
                        ((XyDataSeries<int, int>)series.InnerSeries).Update(xBuffer[i], ((int[])yBuffers[idx])[i]);
                        break;
                    case SciChartNumericDataType.Int64:
                        ((XyDataSeries<int, long>)series.InnerSeries).Update(xBuffer[i], ((long[])yBuffers[idx])[i]);
                        break;
                    case SciChartNumericDataType.UInt64:
                        ((XyDataSeries<int, ulong>)series.InnerSeries).Update(xBuffer[i], ((ulong[])yBuffers[idx])[i]);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds one array per channel in channelInfos order, each one interval long. yBuffers[i]
        /// lines up with channelInfos[i] only while every channel has one of these five types.
        /// </summary>
        private static void initYBuffers(List<ChannelInfo> channelInfos, int pointCountInInterval, List<object> yBuffers)
        {
            foreach (var channelInfo in channelInfos)
            {
                switch (channelInfo.SciChartDataType)
                {
                    case SciChartNumericDataType.Double:
                        yBuffers.Add(new double[pointCountInInterval]);
                        break;
                    case SciChartNumericDataType.Float:
                        yBuffers.Add(new float[pointCountInInterval]);
                        break;
                    case SciChartNumericDataType.Int32:
                        yBuffers.Add(new int[pointCountInInterval]);
                        break;
                    case SciChartNumericDataType.Int64:
                        yBuffers.Add(new long[pointCountInInterval]);
                        break;
                    case SciChartNumericDataType.UInt64:
                        yBuffers.Add(new ulong[pointCountInInterval]);
                        break;
                }
            }
        }
    }
}
