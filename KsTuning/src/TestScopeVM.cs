/*
 * Implements IScopeVM with plain auto-properties and method bodies that draw nothing and log
 * nothing. No property raises a change notification. Settable properties simply hold what is
 * assigned, and getter-only ones keep their type defaults for the object's whole lifetime.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KScope;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace KsTuning
{
    public class TestScopeVM : IScopeVM
    {
        /// <summary>
        /// Nullable values start as null, and DelayTooltip and XAxisLabel start as null strings.
        /// </summary>
        public double? ActualDelay { get; set; }
        public AutoRange AutoRange { get; set; }
        public string DelayTooltip { get; set; }
        public Visibility DelayVisibility { get; set; }
        /// <summary>
        /// This property has no initializer and no setter, so it and the other getter-only
        /// Visibility properties stay at default(Visibility), which is Visible.
        /// </summary>
        public Visibility FollowingErrorAxisVisibility { get; }
        public bool FollowingErrorDrawMajorGridLines { get; set; }
        /// <summary>
        /// IsChartEnabled, IsLogging and IsProgressVisible are getter-only and therefore always
        /// false.
        /// </summary>
        public bool IsChartEnabled { get; }
        public bool IsLogging { get; }
        public bool IsProgressVisible { get; }
        public double? MaxFollowingError { get; set; }
        public Visibility MaxFollowingErrorVisibility { get; set; }
        public Visibility PositionAxisVisibility { get; }
        public bool PositionDrawMajorGridLines { get; set; }
        /// <summary>
        /// This collection is never assigned, so it is null; code that enumerates it or binds to it
        /// must handle null.
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels { get; }
        public double? RmsTorque { get; set; }
        public Visibility RmsTroqueVisibility { get; set; }
        public Visibility TorqueAxisVisibility { get; }
        public bool TorqueDrawMajorGridLines { get; set; }
        public Visibility VelocityAxisVisibility { get; }
        public bool VelocityDrawMajorGridLines { get; set; }
        public string XAxisLabel { get; set; }

        public void DrawRange(double range)
        {
        }

        public void ForceSetProgressVisibility(bool isVisible)
        {
        }

        /// <summary>
        /// The loops below enumerate both sequences, so passing null for variables or
        /// visibleVariables throws NullReferenceException, and a lazily built variables sequence is
        /// run once.
        /// </summary>
        public void LogAxis(
            int axisIndex,
            IEnumerable<KsLogVariable> variables,
            List<KsLogVariable> visibleVariables,
            double logMilliseconds,
            KsLogTriggerType triggerType,
            StatisticsValues statistics,
            KsLogVariable? triggerVariable = null,
            double? triggerValue = null,
            DelayType? delayToShow = null,
            bool logTriggerByOther = false,
            int logPointCount = 0,
            IEnumerable<KsLogVariable> variablesExcludedFromChart = null)
        {
            foreach (KsLogVariable logVariable in variables)
            {
            }

            foreach (KsLogVariable logVariable in visibleVariables)
            {
            }
        }

        public void LogCore(
            List<KsLogChannel> channels,
            List<KsLogVariable> visibleVariables,
            double logMilliseconds,
            KsLogTriggerType triggerType,
            StatisticsValues statistics,
            KsLogChannel triggerChannel = null,
            double? triggerValue = null,
            DelayType? delayToShow = null,
            bool logTriggerByOther = false,
            int logPointCount = 0,
            IEnumerable<KsLogVariable> variablesExcludedFromChart = null)
        {
        }

        public void LogOnCommandTorqueChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null)
        {
        }

        public void LogOnCommandVelocityChanged(int axisIndex, IEnumerable<KsLogVariable> variables, List<KsLogVariable> visibleVariables, double logMilliseconds, StatisticsValues statistics, DelayType? delayToShow = null)
        {
        }

        /// <summary>
        /// Returns a task from Task.Run that completes once the empty delegate has run on the
        /// thread pool; the task never faults, so awaiting it always succeeds.
        /// </summary>
        public Task StopLog()
        {
            return Task.Run(() =>
            {
            });
        }

        public void StopKsRuntimeLog()
        {
        }
    }
}
