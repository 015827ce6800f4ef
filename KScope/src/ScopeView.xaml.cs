/*
 * Hosts a SciChart surface and its zoom controls. The constructor applies the BrightSpark theme,
 * starts in X zoom mode and gives the X axis and all four value axes range-scaled labels. Radio
 * buttons set which direction the mouse wheel zooms, a right click undoes the last zoom, and each
 * render sets the view model to AutoRange.Never.
 */
using GalaSoft.MvvmLight;
using SciChart.Charting;
using SciChart.Charting.Visuals.Axes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace KScope
{
    public partial class ScopeView : UserControl
    {
        public ScopeView()
        {
            InitializeComponent();

            // In the designer the view stops here, so the theme, the zoom mode and the custom
            // label providers are applied only at run time.
            if (ViewModelBase.IsInDesignModeStatic)
                return;

            ThemeManager.SetTheme(sciChart, "BrightSpark");
            // Only the check state is set here. The wheel direction itself changes in the zoom
            // handlers, so this setting alone may leave the modifier in its markup default.
            rdoZoomX.IsChecked = true;

            // Each axis gets its own provider instance, because a provider reads the visible range
            // of the axis it is attached to.
            xAxis.LabelProvider = new DynamicUnitProvider();
            PositionAxis.LabelProvider = new DynamicUnitProvider();
            FollowingErrorAxis.LabelProvider = new DynamicUnitProvider();
            VelocityAxis.LabelProvider = new DynamicUnitProvider();
            TorqueAxis.LabelProvider = new DynamicUnitProvider();
        }        

        /// <summary>
        /// This is null when the DataContext is missing or is not a ScopeVM, and every handler then
        /// returns without acting.
        /// </summary>
        public ScopeVM VM => DataContext as ScopeVM;

        private void zoomX_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic || VM == null)
                return;

            mouseWheelZoomModifier.XyDirection = SciChart.Charting.XyDirection.XDirection;            
        }

        private void zoomY_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic || VM == null)
                return;

            mouseWheelZoomModifier.XyDirection = SciChart.Charting.XyDirection.YDirection;
        }

        private void zoomXY_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic || VM == null)
                return;

            mouseWheelZoomModifier.XyDirection = SciChart.Charting.XyDirection.XYDirection;
        }

        private void sciChart_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic || VM == null)
                return;

            // A right mouse release steps back one entry in SciChart's zoom history, and each
            // further right click goes back one more step.
            sciChart.ZoomHistoryManager.Undo();
        }

        private void sciChart_Rendered(object sender, System.EventArgs e)
        {
            // This runs before the guard, so it also happens in the designer or with no view
            // model. Because IsChecked is a nullable bool, a null on rdoZoomToSelection leaves
            // rdoPan null as well.
            rdoPan.IsChecked = !rdoZoomToSelection.IsChecked;

            if (ViewModelBase.IsInDesignModeStatic || VM == null)
                return;

            // Runs after every render, so the view model's AutoRange is set to Never again each
            // time, even if something else turned it back on.
            VM.AutoRange = AutoRange.Never;
        }
    }
}
