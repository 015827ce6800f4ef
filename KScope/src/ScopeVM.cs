/*
 * Records motion-axis channels through the runtime log command and turns the samples into chart
 * series and statistics for one scope view. A request flows from the LogOnCommand methods and
 * LogAxis into LogCore. LogCore builds a LogParam, starts the recording and hands the waiting to a
 * background task. WaitLogDone polls the command until it stops, then UpdateChart reads the
 * samples, computes delay and statistics, and dispatches DrawChannels to the UI thread. IsLogging
 * blocks overlapping runs and is cleared only when that task ends, so StopLog just sets a flag and
 * waits. Per-axis series counts, kept by DrawChannel and Line_PropertyChanged, decide which Y axes
 * show and which one draws major grid lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using KsLanguage;
using log4net;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using RennoLix.KINGSTAR.AppCore;

namespace KScope
{
	public class ScopeVM : ViewModelBase, IScopeVM
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private readonly ISubsystemModel _subsystemInfo;

		private readonly IApi _api;

		/// <summary>
		/// Handle of the running log command; WaitLogDone polls it, UpdateChart reads its
		/// InSyncLatch as the point count, and the task aborts it when finished.
		/// </summary>
		private KsCommandStatus<int> _logCommand;

		/// <summary>
		/// These axis IDs are matched elsewhere in this class as string literals in switch cases,
		/// so renaming a constant without changing those literals breaks axis counting and
		/// grid-line selection.
		/// </summary>
		public const string FOLLOWING_ERROR_AXIS_ID = "FollowingErrorAxis";

		public const string POSITION_AXIS_ID = "PositionAxis";

		public const string VELOCITY_AXIS_ID = "VelocityAxis";

		public const string TORQUE_AXIS_ID = "TorqueAxis";

		/// <summary>
		/// Number of currently visible line series on each Y axis; an axis is shown only while its
		/// count is above zero.
		/// </summary>
		private int positionSeriesCount;

		private int velocitySeriesCount;

		private int torqueSeriesCount;

		private int followingErrorSeriesCount;

		/// <summary>
		/// Added to the log duration in seconds to get the WaitLogDone timeout.
		/// </summary>
		public const int LOG_TIMEOUT_IN_SECOND = 50;

		/// <summary>
		/// Polling interval in milliseconds between command-status checks in WaitLogDone.
		/// </summary>
		public const int WAIT_LOG_DONE_LOOP_TIME = 20;

		public bool ShowTimeoutMessageBox;

		/// <summary>
		/// Variables whose lines should be shown; Line_PropertyChanged adds and removes entries as
		/// the user toggles lines, so the caller's list object is changed in place.
		/// </summary>
		public List<KsLogVariable> VisibleVariables;

		/// <summary>
		/// Variables still recorded and read but not drawn as lines, e.g. channels needed only for
		/// statistics.
		/// </summary>
		private IEnumerable<KsLogVariable> _variablesExcludedFromChart;

		private bool _isLogging;

		/// <summary>
		/// Parameters of the last run; UpdateChart reads its channels and WaitLogDone its duration,
		/// so it must be set before either runs.
		/// </summary>
		private LogParam _logParam;

		/// <summary>
		/// Set by StopLog and cleared at the start of each run; makes WaitLogDone abort the command
		/// and still lets the partial data be charted.
		/// </summary>
		private bool _stopLogByUser;

		private string _xAxisLabel;

		private double? _actualDelay;

		public string _delayTooltip;

		private double? _maxFollowingError;

		private double? _rmsTorque;

		private Visibility _delayVisibility = Visibility.Collapsed;

		private Visibility _maxFollowingErrorVisibility = Visibility.Collapsed;

		private Visibility _rmsTorqueVisibility = Visibility.Collapsed;

		/// <summary>
		/// Maps each drawn line back to its log variable so visibility changes can update
		/// VisibleVariables; rebuilt on every DrawChannels.
		/// </summary>
		private readonly Dictionary<IRenderableSeriesViewModel, KsLogVariable> _series_vs_logVar = new Dictionary<IRenderableSeriesViewModel, KsLogVariable>();

		private bool _isProgressVisible;

		private AutoRange _autoRange;

		private bool _positionDrawMajorGridLines;

		private bool _velocityDrawMajorGridLines;

		private bool _torqueDrawMajorGridLines;

		private bool _followingErrorDrawMajorGridLines;

		private readonly ObservableCollection<IRenderableSeriesViewModel> _renderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();

		public bool IsLogging
		{
			get
			{
				return _isLogging;
			}
			private set
			{
				_isLogging = value;
				RaisePropertyChanged("IsLogging");
			}
		}

		/// <summary>
		/// Both dependencies are used without null checks, so neither may be null.
		/// </summary>
		public ScopeVM(ISubsystemModel subsystemInfo, IApi api)
		{
			_subsystemInfo = subsystemInfo;
			_api = api;
		}

		/// <summary>
		/// Records the axis with the logAboveAbs trigger on the command velocity channel and a
		/// threshold of 1E-05; the trigger only takes effect if variables contains
		/// logInterpolationVelocity, otherwise channel 0 is used as trigger index.
		/// </summary>
		public void LogOnCommandVelocityChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null)
		{
			LogAxis(axisIndex, variables, visibleVariables, logMilliseconds, KsLogTriggerType.logAboveAbs, statistics, KsLogVariable.logInterpolationVelocity, 1E-05, delayToShow);
		}

		public void LogOnCommandTorqueChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null)
		{
			// Uses the velocity log's trigger type with the command torque channel as trigger
			// source and a threshold of 1E-05.
			LogAxis(axisIndex, variables, visibleVariables, logMilliseconds, KsLogTriggerType.logAboveAbs, statistics, KsLogVariable.logInterpolationTorque, 1E-05, delayToShow);
		}

		/// <summary>
		/// Builds one axis-sourced channel per variable, in the given order, and marks as trigger
		/// the channel whose variable equals triggerVariable; if the variable appears twice, the
		/// later channel wins because the loop keeps overwriting.
		/// </summary>
		public void LogAxis(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, KsLogTriggerType triggerType, StatisticsValues statistics, KsLogVariable? triggerVariable = null, double? triggerValue = null, DelayType? delayToShow = null, bool logTriggerByOther = false, int logPointCount = 0, IEnumerable<KsLogVariable> variablesExcludedFromChart = null)
		{
			List<KsLogChannel> channels = new List<KsLogChannel>();
			KsLogChannel triggerChannel = null;
			foreach (KsLogVariable variable in variables)
			{
				KsLogChannel channel = new KsLogChannel
				{
					Source = KsLogSource.logAxis,
					Index = axisIndex,
					Variable = variable
				};
				// With triggerVariable null, GetValueOrDefault returns the enum's default value,
				// so the HasValue check is what keeps that default from being taken as a trigger.
				if (triggerVariable.GetValueOrDefault() == variable && triggerVariable.HasValue)
				{
					triggerChannel = channel;
				}
				channels.Add(channel);
			}
			LogCore(channels, visibleVariables, logMilliseconds, triggerType, statistics, triggerChannel, triggerValue, delayToShow, logTriggerByOther, logPointCount, variablesExcludedFromChart);
		}

		/// <summary>
		/// Throws if a run is already in progress; the IsLogging check happens before any state is
		/// touched, so a rejected call leaves the current run's settings intact.
		/// </summary>
		public void LogCore(List<KsLogChannel> channels, List<KsLogVariable> visibleVariables, double logMilliseconds, KsLogTriggerType triggerType, StatisticsValues statistics, KsLogChannel triggerChannel = null, double? triggerValue = null, DelayType? delayToShow = null, bool logTriggerByOther = false, int logPointCount = 0, IEnumerable<KsLogVariable> variablesExcludedFromChart = null)
		{
			_logger.Info($"Calling log. Trigger: {triggerType}");
			if (IsLogging)
			{
				throw new Exception("Already logging");
			}
			IsLogging = true;
			_stopLogByUser = false;
			_variablesExcludedFromChart = (variablesExcludedFromChart ?? Enumerable.Empty<KsLogVariable>());
			VisibleVariables = visibleVariables;
			// The X values drawn later are sample indices, so the label names the cycle time as
			// the unit of one step.
			setXaxisLabel();
			DelayVisibility = (delayToShow.HasValue ? Visibility.Visible : Visibility.Collapsed);
			IsProgressVisible = true;
			// When torque mode is unsupported, current and command-torque channels are removed
			// before LogParam is built, so the trigger index below is searched in the filtered
			// list; a removed trigger channel gives IndexOf -1.
			if (!_subsystemInfo.IsTorqueModeSupported() && !logTriggerByOther)
			{
				channels = channels.Where((KsLogChannel e) => e.Variable != KsLogVariable.logActualCurrent && e.Variable != KsLogVariable.logInterpolationTorque).ToList();
				// Clears RMS_Torque, so a statistic
				// that needs torque data is not computed when the current channels have just been
				// filtered out.
				statistics &= ~StatisticsValues.RMS_Torque;
			}
			// Duration is passed in seconds, e.g. 2000 ms becomes 2.0; with no trigger channel the
			// trigger index defaults to 0.
			_logParam = new LogParam(channels.Count, channels.ToArray(), (triggerChannel == null) ? 0 : channels.IndexOf(triggerChannel), triggerValue ?? 0.0, triggerType, logMilliseconds / 1000.0);
			// In this mode no new recording is started: data already in the log buffer is read
			// with the caller's point count, on the calling thread, and the run ends at once.
			if (logTriggerByOther)
			{
				UpdateChart(logPointCount, delayToShow, statistics);
				IsLogging = false;
				IsProgressVisible = false;
				return;
			}
			// Any earlier recording is stopped before Log2 starts the new one.
			_api.StopLog();
			_logCommand = _api.Log2(_logParam);
			// Waiting runs off the calling thread; the two try blocks make sure the command is
			// aborted and IsLogging and the progress flag are reset even when reading or charting
			// throws.
			Task.Run(delegate
			{
				try
				{
					// After a user stop, data is still read even though WaitLogDone may have
					// returned false on timeout; the status refresh updates InSyncLatch before it
					// is used as point count.
					if (WaitLogDone() || _stopLogByUser)
					{
						_api.GetCommandStatus(_logCommand);
						UpdateChart(_logCommand.InSyncLatch, delayToShow, statistics);
					}
				}
				catch (Exception ex)
				{
					_logger.Error("Log task failed", ex);
				}
				try
				{
					_api.AbortCommand(_logCommand);
				}
				catch (Exception ex)
				{
					_logger.Error("AbortCommand failed", ex);
				}
				IsLogging = false;
				IsProgressVisible = false;
			});
		}

		private void setXaxisLabel()
		{
			XAxisLabel = LAN.CYCLE_TIME_NO_COLON + " (" + CycleTimeHelper.GetTimeLengthTranslatedText(CycleTimeHelper.GetCycleTimeInMicroSecond(_subsystemInfo.Cycle)) + ")";
		}

		public void StopKsRuntimeLog()
		{
			_api.StopLog();
		}

		/// <summary>
		/// Gives the background task up to 100 checks 20 ms apart, about 2 s, to finish; throws if
		/// IsLogging is still true after that.
		/// </summary>
		public async Task StopLog()
		{
			_logger.Info("StopLog start");
			_stopLogByUser = true;
			for (int i = 0; i < 100; i++)
			{
				await Task.Delay(20);
				if (!IsLogging)
				{
					return;
				}
			}
			throw new Exception("Unable to stop log");
		}

		/// <summary>
		/// Reads the samples, then refreshes only the statistics requested in the flags and sets
		/// their visibility; drawing is posted to the UI dispatcher because this can run on the
		/// background task.
		/// </summary>
		private void UpdateChart(int pointCount, DelayType? delayToShow, StatisticsValues statistics)
		{
			List<ChannelResult> channelResults = readResult(_logParam.channels, pointCount);
			if (delayToShow.HasValue)
			{
				refreshActualDelay(channelResults, delayToShow.Value);
			}
			if (statistics.HasFlag(StatisticsValues.MaxFollowingError))
			{
				refreshMaxFollowingError(channelResults);
			}
			if (statistics.HasFlag(StatisticsValues.RMS_Torque))
			{
				refreshRmsTorque(channelResults);
			}
			MaxFollowingErrorVisibility = (statistics.HasFlag(StatisticsValues.MaxFollowingError) ? Visibility.Visible : Visibility.Collapsed);
			RmsTroqueVisibility = (statistics.HasFlag(StatisticsValues.RMS_Torque) ? Visibility.Visible : Visibility.Collapsed);
			// Applies VisibleVariables to the series now in the collection; the dispatched
			// DrawChannels then replaces them with new lines whose visibility is set from the same
			// list.
			ConfigureLineVisibility();
			Application.Current.Dispatcher.BeginInvoke((Action)delegate
			{
				DrawChannels(channelResults, pointCount);
			}, new object[0]);
		}

		/// <summary>
		/// Returns true once the command is no longer busy and false on timeout; while a user stop
		/// is pending it calls AbortCommand on every poll until the command stops being busy.
		/// </summary>
		private bool WaitLogDone()
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			while (_api.GetCommandStatus(_logCommand).Busy)
			{
				// Timeout is the recording duration in seconds plus 50 seconds of slack; e.g. a
				// 2000 ms log times out after 52 s.
				if (stopwatch.Elapsed.TotalSeconds > _logParam.duration + LOG_TIMEOUT_IN_SECOND)
				{
					_logger.Error("WaitLogDone timeout!");
					if (ShowTimeoutMessageBox)
					{
						MessageBox.Show("wait trigger timeout!");
					}
					return false;
				}
				if (_stopLogByUser)
				{
					_api.AbortCommand(_logCommand);
				}
				Thread.Sleep(WAIT_LOG_DONE_LOOP_TIME);
			}
			stopwatch.Stop();
			return true;
		}

		public string XAxisLabel
		{
			get
			{
				return _xAxisLabel;
			}
			set
			{
				_xAxisLabel = value;
				RaisePropertyChanged("XAxisLabel");
			}
		}

		public double? ActualDelay
		{
			get
			{
				return _actualDelay;
			}
			set
			{
				_actualDelay = value;
				RaisePropertyChanged("ActualDelay");
			}
		}

		public string DelayTooltip
		{
			get
			{
				return _delayTooltip;
			}
			set
			{
				_delayTooltip = value;
				RaisePropertyChanged("DelayTooltip");
			}
		}

		public Visibility DelayVisibility
		{
			get
			{
				return _delayVisibility;
			}
			set
			{
				_delayVisibility = value;
				RaisePropertyChanged("DelayVisibility");
			}
		}

		public double? MaxFollowingError
		{
			get
			{
				return _maxFollowingError;
			}
			set
			{
				_maxFollowingError = value;
				RaisePropertyChanged("MaxFollowingError");
			}
		}

		public double? RmsTorque
		{
			get
			{
				return _rmsTorque;
			}
			set
			{
				_rmsTorque = value;
				RaisePropertyChanged("RmsTorque");
			}
		}

		public Visibility MaxFollowingErrorVisibility
		{
			get
			{
				return _maxFollowingErrorVisibility;
			}
			set
			{
				_maxFollowingErrorVisibility = value;
				RaisePropertyChanged("MaxFollowingErrorVisibility");
			}
		}

		public Visibility RmsTroqueVisibility
		{
			get
			{
				return _rmsTorqueVisibility;
			}
			set
			{
				_rmsTorqueVisibility = value;
				RaisePropertyChanged("RmsTroqueVisibility");
			}
		}

		/// <summary>
		/// Picks the actual and command channel pair for the chosen quantity and sets the matching
		/// tooltip; SingleOrDefault throws if a variable appears in more than one channel.
		/// </summary>
		private void refreshActualDelay(List<ChannelResult> channelResults, DelayType delayToShow)
		{
			ChannelResult actualResult;
			ChannelResult commandResult;
			switch (delayToShow)
			{
			case DelayType.Position:
				actualResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logActualPosition);
				commandResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logInterpolationPosition);
				DelayTooltip = LAN.DELAY_CMD_POS_ACT_POS;
				break;
			case DelayType.Velocity:
				actualResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logActualVelocity);
				commandResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logInterpolationVelocity);
				DelayTooltip = LAN.DELAY_CMD_VEL_ACT_VEL;
				break;
			case DelayType.Torque:
				actualResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logActualCurrent);
				commandResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logInterpolationTorque);
				DelayTooltip = LAN.DELAY_CMD_TOR_ACT_TOR;
				break;
			default:
				throw new Exception();
			}
			// A null delay means no falling edge was found, and the delay display is then hidden;
			// a missing channel gives 0.0 instead and the display stays shown.
			ActualDelay = getActualDelay(commandResult, actualResult);
			if (!ActualDelay.HasValue)
			{
				DelayVisibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Delay in samples between the command's first fall from positive to zero or below and the
		/// actual signal's first value at or below zero from that index on. Example: command 0,
		/// 0.5, 0.7, 0 falls at index 3; actual 0.2, 0.1, -0.01 at indices 3 to 5 falls at 5,
		/// giving 2.
		/// </summary>
		private double? getActualDelay(ChannelResult command, ChannelResult actual)
		{
			if (command == null || actual == null)
			{
				return 0.0;
			}
			// The command must first rise above zero, so leading zero samples before the move are
			// not taken as the fall.
			bool commandWasPositive = false;
			int? commandFallIndex = null;
			for (int i = 0; i < command.Points.Length; i++)
			{
				double point = command.Points[i];
				if (commandWasPositive)
				{
					if (!(point <= 0.0))
					{
						continue;
					}
					commandFallIndex = i;
					break;
				}
				if (point > 0.0)
				{
					commandWasPositive = true;
				}
			}
			if (!commandFallIndex.HasValue)
			{
				return null;
			}
			int? actualFallIndex = null;
			// The search for the actual fall starts at the command fall index, so a fall of the
			// actual signal before that point is ignored.
			for (int i = commandFallIndex.Value; i < actual.Points.Length; i++)
			{
				if (actual.Points[i] <= 0.0)
				{
					actualFallIndex = i;
					break;
				}
			}
			if (!actualFallIndex.HasValue)
			{
				return null;
			}
			if (!(actualFallIndex.HasValue & commandFallIndex.HasValue))
			{
				return null;
			}
			return actualFallIndex.GetValueOrDefault() - commandFallIndex.GetValueOrDefault();
		}

		/// <summary>
		/// Keeps the signed value with the largest magnitude: 1.5, -2.0, 1.8 gives -2.0. Ties keep
		/// the first sample because the comparison is strict, and an all-zero channel gives 0.
		/// </summary>
		private void refreshMaxFollowingError(List<ChannelResult> channelResults)
		{
			ChannelResult channelResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logFollowingError);
			double maxAbsError = 0.0;
			double absError = 0.0;
			bool isPositive = true;
			for (int i = 0; i < channelResult.Points.Length; i++)
			{
				absError = Math.Abs(channelResult.Points[i]);
				if (absError > maxAbsError)
				{
					maxAbsError = absError;
					isPositive = (channelResult.Points[i] > 0.0);
				}
			}
			MaxFollowingError = maxAbsError * (isPositive ? 1 : (-1));
		}

		/// <summary>
		/// Root mean square of the actual-current samples: 3 and -4 give sqrt((9 + 16) / 2), about
		/// 3.54.
		/// </summary>
		private void refreshRmsTorque(List<ChannelResult> channelResults)
		{
			ChannelResult channelResult = channelResults.SingleOrDefault((ChannelResult e) => e.Channel.Variable == KsLogVariable.logActualCurrent);
			double sumOfSquares = 0.0;
			foreach (double point in channelResult.Points)
			{
				sumOfSquares += point * point;
			}
			double meanSquare = sumOfSquares / channelResult.Points.Length;
			RmsTorque = Math.Sqrt(meanSquare);
		}

		/// <summary>
		/// Draws a band of plus and minus range around the first series in the collection, on the
		/// position axis; e.g. range 0.1 around a value of 5 spans 4.9 to 5.1.
		/// </summary>
		public void DrawRange(double range)
		{
			// Only the last series is checked, so a previous band is replaced only while it is
			// still the newest series added.
			IRenderableSeriesViewModel renderableSeriesViewModel = RenderableSeriesViewModels.LastOrDefault();
			if (renderableSeriesViewModel is BandRenderableSeriesViewModel)
			{
				RenderableSeriesViewModels.Remove(renderableSeriesViewModel);
			}
			XyyDataSeries<double, double> xyyDataSeries = new XyyDataSeries<double, double>
			{
				SeriesName = "Acceptable Range"
			};
			// The casts assume the first series holds double X and Y values, which holds for the
			// lines built by DrawChannel.
			IEnumerable<double> xValues = (IEnumerable<double>)RenderableSeriesViewModels[0].DataSeries.XValues;
			IEnumerable<double> yValues = (IEnumerable<double>)RenderableSeriesViewModels[0].DataSeries.YValues;
			xyyDataSeries.Append(xValues, yValues.Select((double e) => e - range), yValues.Select((double e) => e + range));
			RenderableSeriesViewModels.Add(new BandRenderableSeriesViewModel
			{
				DataSeries = xyyDataSeries,
				YAxisId = "PositionAxis",
				Fill = Colors.AliceBlue,
				FillY1 = Colors.Azure,
				Stroke = Colors.Gray,
				StrokeY1 = Colors.Gray
			});
		}

		public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels
		{
			get
			{
				return _renderableSeriesViewModels;
			}
		}

		/// <summary>
		/// Allows callers outside this class to drive the progress indicator, whose setter is
		/// private.
		/// </summary>
		public void ForceSetProgressVisibility(bool isVisible)
		{
			IsProgressVisible = isVisible;
		}

		public bool IsProgressVisible
		{
			get
			{
				return _isProgressVisible;
			}
			// Also raises IsChartEnabled, since that property is derived from this one and has no
			// change event of its own.
			private set
			{
				_isProgressVisible = value;
				RaisePropertyChanged("IsProgressVisible");
				RaisePropertyChanged("IsChartEnabled");
			}
		}

		public bool IsChartEnabled
		{
			get
			{
				return !IsProgressVisible;
			}
		}

		public AutoRange AutoRange
		{
			get
			{
				return _autoRange;
			}
			set
			{
				_autoRange = value;
				RaisePropertyChanged("AutoRange");
			}
		}

		/// <summary>
		/// These four getters are computed from the series counts, so updateYAxesVisibilityAndStyle
		/// must raise their change events after the counts change.
		/// </summary>
		public Visibility PositionAxisVisibility
		{
			get
			{
				if (positionSeriesCount <= 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility VelocityAxisVisibility
		{
			get
			{
				if (velocitySeriesCount <= 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility TorqueAxisVisibility
		{
			get
			{
				if (torqueSeriesCount <= 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility FollowingErrorAxisVisibility
		{
			get
			{
				if (followingErrorSeriesCount <= 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public bool PositionDrawMajorGridLines
		{
			get
			{
				return _positionDrawMajorGridLines;
			}
			set
			{
				_positionDrawMajorGridLines = value;
				RaisePropertyChanged("PositionDrawMajorGridLines");
			}
		}

		public bool VelocityDrawMajorGridLines
		{
			get
			{
				return _velocityDrawMajorGridLines;
			}
			set
			{
				_velocityDrawMajorGridLines = value;
				RaisePropertyChanged("VelocityDrawMajorGridLines");
			}
		}

		public bool TorqueDrawMajorGridLines
		{
			get
			{
				return _torqueDrawMajorGridLines;
			}
			set
			{
				_torqueDrawMajorGridLines = value;
				RaisePropertyChanged("TorqueDrawMajorGridLines");
			}
		}

		public bool FollowingErrorDrawMajorGridLines
		{
			get
			{
				return _followingErrorDrawMajorGridLines;
			}
			set
			{
				_followingErrorDrawMajorGridLines = value;
				RaisePropertyChanged("FollowingErrorDrawMajorGridLines");
			}
		}

		/// <summary>
		/// Returns one result per channel in channel order, each with pointCount zeroed samples;
		/// with zero or fewer points no data is read and the arrays stay empty.
		/// </summary>
		private List<ChannelResult> readResult(KsLogChannel[] channels, int pointCount)
		{
			List<ChannelResult> results = new List<ChannelResult>(channels.Count());
			foreach (KsLogChannel channel in channels)
			{
				results.Add(new ChannelResult(channel, new double[pointCount]));
			}
			if (pointCount <= 0)
			{
				return results;
			}
			// The reply holds one byte array per channel; sample j of channel k is the 8-byte
			// double at offset j * 8, so point 3 starts at byte 24.
			KsReturn<LogData> ksReturn = ((RennoLix.KINGSTAR.OpcUa.Api.Api)_api).ReadLogData(channels.Length, 0, pointCount);
			for (int j = 0; j < pointCount; j++)
			{
				for (int k = 0; k < channels.Length; k++)
				{
					results[k].Points[j] = BitConverter.ToDouble(ksReturn.Value.Data[k], j * 8);
				}
			}
			return results;
		}

		/// <summary>
		/// Resets axis counts, grid lines and the variable map before redrawing, then rebuilds them
		/// from the visible new lines.
		/// </summary>
		private void DrawChannels(List<ChannelResult> channelResults, int pointCount)
		{
			RenderableSeriesViewModels.Clear();
			AutoRange = AutoRange.Always;
			positionSeriesCount = (velocitySeriesCount = (followingErrorSeriesCount = (torqueSeriesCount = 0)));
			FollowingErrorDrawMajorGridLines = (TorqueDrawMajorGridLines = (VelocityDrawMajorGridLines = (PositionDrawMajorGridLines = false)));
			_series_vs_logVar.Clear();
			foreach (ChannelResult channelResult in channelResults)
			{
				if (!_variablesExcludedFromChart.Contains(channelResult.Channel.Variable))
				{
					// The index in the full result list, including excluded channels, is passed on
					// for the colour, so a channel keeps its colour whether or not others are
					// excluded.
					DrawChannel(pointCount, channelResult, channelResults.IndexOf(channelResult));
				}
			}
			updateYAxesVisibilityAndStyle();
		}

		/// <summary>
		/// X values are sample indices 0 to pointCount - 1; getAxisId and getFriendlyName throw
		/// NotSupportedException for variables outside their lists.
		/// </summary>
		private void DrawChannel(int pointCount, ChannelResult result, int resultIdx)
		{
			KsLogChannel channel = result.Channel;
			double[] points = result.Points;
			XyDataSeries<double, double> xyDataSeries = new XyDataSeries<double, double>
			{
				SeriesName = getFriendlyName(channel.Variable)
			};
			for (int i = 0; i < pointCount; i++)
			{
				xyDataSeries.Append(i, points[i]);
			}
			LineRenderableSeriesViewModel lineRenderableSeriesViewModel = new LineRenderableSeriesViewModel
			{
				DataSeries = xyDataSeries,
				YAxisId = getAxisId(channel.Variable),
				Stroke = ColorProvider.GetBrightColor(resultIdx),
				IsVisible = VisibleVariables.Contains(channel.Variable)
			};
			lineRenderableSeriesViewModel.PropertyChanged += Line_PropertyChanged;
			// Counts the line on its axis only if created visible. Later IsVisible changes add or
			// subtract one from that count.
			if (lineRenderableSeriesViewModel.IsVisible)
			{
				updateSeriesCount(lineRenderableSeriesViewModel);
			}
			_series_vs_logVar.Add(lineRenderableSeriesViewModel, channel.Variable);
			RenderableSeriesViewModels.Add(lineRenderableSeriesViewModel);
		}

		/// <summary>
		/// Adds one to the count of the line's axis; an axis ID not in the list is ignored.
		/// </summary>
		private void updateSeriesCount(LineRenderableSeriesViewModel line)
		{
			switch (line.YAxisId)
			{
			case "PositionAxis":
				positionSeriesCount++;
				break;
			case "VelocityAxis":
				velocitySeriesCount++;
				break;
			case "FollowingErrorAxis":
				followingErrorSeriesCount++;
				break;
			case "TorqueAxis":
				torqueSeriesCount++;
				break;
			}
		}

		/// <summary>
		/// Adds or subtracts one on the line's axis count when IsVisible changes, refreshes the
		/// axes, and keeps VisibleVariables in step so the next run shows the same lines.
		/// </summary>
		private void Line_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			BaseRenderableSeriesViewModel series = (BaseRenderableSeriesViewModel)sender;
			if (!(e.PropertyName == "IsVisible"))
			{
				return;
			}
			switch (series.YAxisId)
			{
			case "PositionAxis":
				positionSeriesCount += (series.IsVisible ? 1 : (-1));
				break;
			case "VelocityAxis":
				velocitySeriesCount += (series.IsVisible ? 1 : (-1));
				break;
			case "TorqueAxis":
				torqueSeriesCount += (series.IsVisible ? 1 : (-1));
				break;
			case "FollowingErrorAxis":
				followingErrorSeriesCount += (series.IsVisible ? 1 : (-1));
				break;
			}
			updateYAxesVisibilityAndStyle();
			// Zoom-to-fit is posted to the dispatcher so the surface rescales after the line
			// becomes visible; the Contains check stops a variable from being added twice.
			if (series.IsVisible)
			{
				if (!VisibleVariables.Contains(_series_vs_logVar[series]))
				{
					VisibleVariables.Add(_series_vs_logVar[series]);
				}
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					series.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
				}, new object[0]);
			}
			else
			{
				VisibleVariables.Remove(_series_vs_logVar[series]);
			}
		}

		internal void ConfigureLineVisibility()
		{
			foreach (IRenderableSeriesViewModel renderableSeriesViewModel in RenderableSeriesViewModels)
			{
				// Only series with an entry in _series_vs_logVar are updated; a band added by
				// DrawRange has none and is left as is.
				KsLogVariable logVariable;
				if (_series_vs_logVar.TryGetValue(renderableSeriesViewModel, out logVariable))
				{
					renderableSeriesViewModel.IsVisible = VisibleVariables.Contains(logVariable);
				}
			}
		}

		/// <summary>
		/// Exactly one axis gets major grid lines, chosen in the order velocity, position,
		/// following error, torque; torque is also the fallback when no axis is visible.
		/// </summary>
		private void updateYAxesVisibilityAndStyle()
		{
			RaisePropertyChanged(() => PositionAxisVisibility);
			RaisePropertyChanged(() => VelocityAxisVisibility);
			RaisePropertyChanged(() => TorqueAxisVisibility);
			RaisePropertyChanged(() => FollowingErrorAxisVisibility);
			FollowingErrorDrawMajorGridLines = (TorqueDrawMajorGridLines = (VelocityDrawMajorGridLines = (PositionDrawMajorGridLines = false)));
			if (VelocityAxisVisibility == Visibility.Visible)
			{
				VelocityDrawMajorGridLines = true;
			}
			else if (PositionAxisVisibility == Visibility.Visible)
			{
				PositionDrawMajorGridLines = true;
			}
			else if (FollowingErrorAxisVisibility == Visibility.Visible)
			{
				FollowingErrorDrawMajorGridLines = true;
			}
			else
			{
				TorqueDrawMajorGridLines = true;
			}
		}

		/// <summary>
		/// Groups variables by the Y axis they share; both encoder positions and the command
		/// position use the position axis.
		/// </summary>
		private string getAxisId(KsLogVariable variable)
		{
			switch (variable)
			{
			case KsLogVariable.logFollowingError:
				return "FollowingErrorAxis";
			case KsLogVariable.logActualPosition:
			case KsLogVariable.logSecondEncoder:
			case KsLogVariable.logInterpolationPosition:
				return "PositionAxis";
			case KsLogVariable.logActualVelocity:
			case KsLogVariable.logInterpolationVelocity:
				return "VelocityAxis";
			case KsLogVariable.logActualCurrent:
			case KsLogVariable.logInterpolationTorque:
				return "TorqueAxis";
			default:
				throw new NotSupportedException(variable.ToString());
			}
		}

		private string getFriendlyName(KsLogVariable variable)
		{
			switch (variable)
			{
			case KsLogVariable.logActualPosition:
				return LAN.ACTUAL_POSITION;
			case KsLogVariable.logInterpolationPosition:
				return LAN.COMMAND_POSITION;
			case KsLogVariable.logSecondEncoder:
				return LAN.INTERNAL_POSITION;
			case KsLogVariable.logFollowingError:
				return LAN.FOLLOWING_ERROR;
			case KsLogVariable.logActualVelocity:
				return LAN.ACTUAL_VELOCITY;
			case KsLogVariable.logInterpolationVelocity:
				return LAN.COMMAND_VELOCITY;
			case KsLogVariable.logActualCurrent:
				return LAN.ACTUAL_TORQUE;
			case KsLogVariable.logInterpolationTorque:
				return LAN.COMMAND_TORQUE;
			default:
				throw new NotSupportedException(variable.ToString());
			}
		}
	}
}
