/*
 * Hosts the cam position chart and binds it to a PositionEditorVM taken from DataContext. Each
 * time the context changes, it passes the point repository and position mode to the edit modifier.
 * It also gives the view model the chart surface as its suspendable target, along with a zoomer.
 * The axis range is then restored from the view model or fitted to the data. Range changes from
 * either axis are reported back to the view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public partial class PositionEditor : UserControl
    {
    	public PositionEditor()
    	{
            InitializeComponent();

            SciChart.Charting.ThemeManager.SetTheme(sciChart, "BrightSpark");
            
            DataContextChanged += PositionEditor_DataContextChanged;
        }

        PositionEditorVM VM => DataContext as PositionEditorVM;

        #region -- Interaction --
 
        private void PositionEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handlers are detached whenever VM is null, which lets them dereference VM
            // without a check.
            if (VM == null)
            {
                xAxis.VisibleRangeChanged -= XAxis_VisibleRangeChanged;
                yAxis.VisibleRangeChanged -= YAxis_VisibleRangeChanged;
                return;
            }
            
            pointEditModifier.ChartPointsRepository = VM.ChartPointRepository;
            pointEditModifier.CamTablePositionMode = VM.CamTablePositionMode;

            VM.ChartControlVM.Suspendable = sciChart;
            VM.ChartControlVM.ChartZoomer = new ChartZoomer(sciChart);
            
            // A stored range is applied before the handlers below are attached. The deferred
            // ZoomExtents runs after they are attached, so its fitted range reaches the view
            // model.
            if (VM.ChartControlVM.HasRangeData)
            {
                xAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(VM.ChartControlVM.MinVisibleX, VM.ChartControlVM.MaxVisibleX);
                yAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(VM.ChartControlVM.MinVisibleY, VM.ChartControlVM.MaxVisibleY);
            }
            else
            {
                Dispatcher.InvokeAsync(async () =>
                {
                    await Task.Delay(1);    // # chart div by zero 방지, 설명되지 않은 버그
                    sciChart.ZoomExtents();
                });
            }
            
            // Removing each handler before adding it keeps a single subscription when the context
            // moves from one view model to another.
            xAxis.VisibleRangeChanged -= XAxis_VisibleRangeChanged;
            xAxis.VisibleRangeChanged += XAxis_VisibleRangeChanged;
            yAxis.VisibleRangeChanged -= YAxis_VisibleRangeChanged;
            yAxis.VisibleRangeChanged += YAxis_VisibleRangeChanged;
        }

        private void XAxis_VisibleRangeChanged(object sender, SciChart.Charting.Visuals.Events.VisibleRangeChangedEventArgs e)
        {
            VM.ChartControlVM.ChangeXVisibleRange((double)e.NewVisibleRange.Min, (double)e.NewVisibleRange.Max);
        }

        private void YAxis_VisibleRangeChanged(object sender, SciChart.Charting.Visuals.Events.VisibleRangeChangedEventArgs e)
        {
            VM.ChartControlVM.ChangeYVisibleRange((double)e.NewVisibleRange.Min, (double)e.NewVisibleRange.Max);
        }

        /// <summary>
        /// Resetting the zoom raises VisibleRangeChanged, so the fitted range is also stored in the
        /// view model.
        /// </summary>
        private void sciChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sciChart.ZoomExtents();
        }

        #endregion
    }
}
