/*
 * Declares the scope view model the tuning views log through. A log runs over axis variables or
 * over raw channels for a length in milliseconds, with a trigger type, an optional trigger and a
 * StatisticsValues request. The results are the chart series, the actual delay, the RMS torque and
 * the maximum following error, each with its own visibility.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using RennoLix.KINGSTAR.Base;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;

namespace KScope
{
    /// <summary>
    /// The scope the tuning views log an axis through and show the result of.
    /// </summary>
    public interface IScopeVM
    {
        /// <summary>
        /// ActualDelay, MaxFollowingError and RmsTorque are nullable doubles, so each can be left
        /// without a value; each has its own visibility setting, RmsTroqueVisibility for RMS
        /// torque.
        /// </summary>
        double? ActualDelay { get; set; }
        AutoRange AutoRange { get; set; }
        string DelayTooltip { get; set; }
        Visibility DelayVisibility { get; set; }
        Visibility FollowingErrorAxisVisibility { get; }
        bool FollowingErrorDrawMajorGridLines { get; set; }
        /// <summary>
        /// These states and the axis visibilities are read-only here; progress is set only through
        /// ForceSetProgressVisibility.
        /// </summary>
        bool IsChartEnabled { get; }
        bool IsLogging { get; }
        bool IsProgressVisible { get; }
        double? MaxFollowingError { get; set; }
        Visibility MaxFollowingErrorVisibility { get; set; }
        Visibility PositionAxisVisibility { get; }
        bool PositionDrawMajorGridLines { get; set; }
        ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels { get; }
        double? RmsTorque { get; set; }
        Visibility RmsTroqueVisibility { get; set; }
        Visibility TorqueAxisVisibility { get; }
        bool TorqueDrawMajorGridLines { get; set; }
        Visibility VelocityAxisVisibility { get; }
        bool VelocityDrawMajorGridLines { get; set; }
        string XAxisLabel { get; set; }

        void DrawRange(double range);

        void ForceSetProgressVisibility(bool isVisible);

        /// <summary>
        /// statistics is a flags value: MaxFollowingError | RMS_Torque (1 | 2 = 3) asks for both.
        /// variablesExcludedFromChart names variables not drawn on the chart.
        /// </summary>
        void LogAxis(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, KsLogTriggerType triggerType, StatisticsValues statistics, KsLogVariable? triggerVariable = null, double? triggerValue = null, DelayType? delayToShow = null, bool logTriggerByOther = false, int logPointCount = 0, IEnumerable<KsLogVariable> variablesExcludedFromChart = null);

        /// <summary>
        /// Unlike LogAxis, this takes channels instead of an axis index and its variables, and the
        /// optional trigger is a channel.
        /// </summary>
        void LogCore(List<KsLogChannel> channels, List<KsLogVariable> visibleVariables, double logMilliseconds, KsLogTriggerType triggerType, StatisticsValues statistics, KsLogChannel triggerChannel = null, double? triggerValue = null, DelayType? delayToShow = null, bool logTriggerByOther = false, int logPointCount = 0, IEnumerable<KsLogVariable> variablesExcludedFromChart = null);

        /// <summary>
        /// Neither this nor LogOnCommandVelocityChanged takes a trigger type, trigger or point
        /// count.
        /// </summary>
        void LogOnCommandTorqueChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null);

        void LogOnCommandVelocityChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null);

        /// <summary>
        /// StopLog returns a Task the caller can await; StopKsRuntimeLog returns nothing.
        /// </summary>
        Task StopLog();

        void StopKsRuntimeLog();
    }
}
