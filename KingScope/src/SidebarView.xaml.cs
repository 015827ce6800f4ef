/*
 * Code-behind for the sidebar control. It exposes the chart surface and the mouse-wheel zoom
 * modifier as dependency properties, and handles the sidebar buttons: zoom direction, export,
 * about, zoom to fit, help and the start-log guard. On Loaded, outside the designer, it sets the
 * DataContext to the locator's SidebarVM. When AppConfig.SkipInitKS is set, it also fills the
 * channel list with a test setup. Handlers that use VM assume Loaded has already run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SciChart.Charting;
using SciChart.Charting.Visuals;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using KsLanguage;
using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.Scope
{
    // Drawing.
    // Collect parameters from FENBEVEL.
    // Export file.
    public partial class SidebarView : UserControl
    {
        /// <summary>
        /// Identifies the SciChartSurface dependency property.
        /// </summary>
        public static readonly DependencyProperty SciChartSurfaceProperty =
            DependencyProperty.Register("SciChartSurface", typeof(SciChartSurface), typeof(SidebarView));

        public SciChartSurface SciChartSurface
        {
            // CLR wrapper over the dependency property, so bindings and code read the same value.
            get { return (SciChartSurface)GetValue(SciChartSurfaceProperty); }
            set { SetValue(SciChartSurfaceProperty, value); }
        }

        /// <summary>
        /// Identifies the MouseWheelZoomModifierExt dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseWheelZoomModifierExtProperty =
            DependencyProperty.Register("MouseWheelZoomModifierExt", typeof(MouseWheelZoomModifierExt), typeof(SidebarView),
                new PropertyMetadata((d, e) =>
                {
                    // Clearing the modifier is ignored; any new non-null modifier starts out
                    // zooming along Y only.
                    if (null == e.NewValue) return;

                    var thiz = (SidebarView)d;
                    // The callback runs after the new value is stored, so reading the property
                    // returns e.NewValue.
                    var zoomMode = thiz.MouseWheelZoomModifierExt;
                    zoomMode.XyDirection = XyDirection.YDirection;
                })
            );

        public MouseWheelZoomModifierExt MouseWheelZoomModifierExt
        {
            get { return (MouseWheelZoomModifierExt)GetValue(MouseWheelZoomModifierExtProperty); }
            set { SetValue(MouseWheelZoomModifierExtProperty, value); }
        }

        public SidebarView()
        {
            InitializeComponent();

            Loaded += SidebarView_Loaded;
        }

        /// <summary>
        /// The "as" cast yields null until Loaded sets the DataContext, or if something else is
        /// assigned; handlers below call VM without a null check.
        /// </summary>
        private SidebarVM VM
        {
            get { return DataContext as SidebarVM; }
        }

        private void zoomPanTargetBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the target button makes every Y axis the zoom and pan target.
            VM.SetAllYAxesAsZoomPanTarget();
        }

        private void SidebarView_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer, so design-time rendering does not touch the Locator.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.SidebarVM;

                // With KS initialization skipped, channels get test settings so the sidebar and
                // chart have something to show.
                if (AppConfig.SkipInitKS)
                {
                    createTestChannels();
                }
            }
        }

        /// <summary>
        /// Configures consecutive blocks of channels by index: doubles, then Int32, UInt8 and Bool.
        /// For example, DoubleCount=2, Int32Count=3, Uint8Count=1 and BoolCount=1 configure index
        /// 0–1 as axis doubles, 2–4 as IO DInt, 5 as IO byte and 6 as IO bool. Channels must hold
        /// at least the sum of the four counts.
        /// </summary>
        private static void createTestChannels()
        {
            var index = 0;

            // Double.
            for (var i = 0; i < AppConfig.DoubleCount; i++)
            {
                var channel = Locator.ChannelsOwner.Channels[i];
                channel.LogType = LogType.Axis;
                channel.Variable = KsLogVariable.logInterpolationVelocity;
                channel.LogDataType = KsLogDataType.logDouble;
                channel.IoOffset = 0;
                // The channel index doubles as the slave index, and this block's devices get the
                // long test name.
                channel.SlaveInfo = new SlaveInfo(i, true, new SlaveStatus()
                {
                    Name = "testdevice abcdefghijklmnopqrstuvwxyz"
                });
                // Undeleted and ungrouped, so each test channel passes the ungrouped-channels
                // filter.
                channel.IsDeleted = false;
                channel.ParentGroup = null;
                channel.IsVisibleOnChart = true;
            }

            // Int32.
            index = AppConfig.DoubleCount;
            // The Int32 block starts right after the last double, at index DoubleCount.
            for (var i = index; i < index + AppConfig.Int32Count; i++)
            {
                var channel = Locator.ChannelsOwner.Channels[i];
                channel.LogType = LogType.IO;
                channel.Variable = KsLogVariable.logDigitalInputs;
                channel.LogDataType = KsLogDataType.logDInt;
                channel.IoOffset = 0;
                channel.SlaveInfo = new SlaveInfo(i, true, new SlaveStatus()
                {
                    Name = "testdevice"
                });
                channel.IsDeleted = false;
                channel.ParentGroup = null;
                channel.IsVisibleOnChart = true;
            }

            // UInt8.
            index += AppConfig.Int32Count;
            // The index has moved past the Int32 block, so UInt8 channels follow directly after
            // it.
            for (var i = index; i < index + AppConfig.Uint8Count; i++)
            {
                var channel = Locator.ChannelsOwner.Channels[i];
                channel.LogType = LogType.IO;
                channel.Variable = KsLogVariable.logDigitalInputs;
                channel.LogDataType = KsLogDataType.logByte;
                channel.IoOffset = 0;
                channel.SlaveInfo = new SlaveInfo(i, true, new SlaveStatus()
                {
                    Name = "testdevice"
                });
                channel.IsDeleted = false;
                channel.ParentGroup = null;
                channel.IsVisibleOnChart = true;
            }

            // Bool.
            index += AppConfig.Uint8Count;
            // The index has moved past the UInt8 block, so Bool channels take the last range.
            for (var i = index; i < index + AppConfig.BoolCount; i++)
            {
                var channel = Locator.ChannelsOwner.Channels[i];
                channel.LogType = LogType.IO;
                channel.Variable = KsLogVariable.logDigitalInputs;
                channel.LogDataType = KsLogDataType.logBool;
                channel.IoOffset = 0;
                channel.SlaveInfo = new SlaveInfo(i, true, new SlaveStatus()
                {
                    Name = "testdevice"
                });
                channel.IsDeleted = false;
                channel.ParentGroup = null;
                channel.IsVisibleOnChart = true;
            }
        }

        /// <summary>
        /// The three zoom handlers do nothing while no modifier is set; each one replaces the
        /// direction chosen by the previous one.
        /// </summary>
        private void ZoomX_Checked(object sender, RoutedEventArgs e)
        {
            if (MouseWheelZoomModifierExt != null)
            {
                MouseWheelZoomModifierExt.XyDirection = XyDirection.XDirection;
            }
        }

        private void ZoomY_Checked(object sender, RoutedEventArgs e)
        {
            if (MouseWheelZoomModifierExt != null)
            {
                MouseWheelZoomModifierExt.XyDirection = XyDirection.YDirection;
            }
        }

        private void ZoomXY_Checked(object sender, RoutedEventArgs e)
        {
            if (MouseWheelZoomModifierExt != null)
            {
                MouseWheelZoomModifierExt.XyDirection = XyDirection.XYDirection;
            }
        }

        /// <summary>
        /// A new ExportChartVM over the chart view model is made on each click; ExportWithDialog
        /// catches its own errors, so this async void handler does not normally see exceptions.
        /// </summary>
        private async void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            await new ExportChartVM(Locator.SciChartVM).ExportWithDialog();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            // Owned by the main window, so the About window stays in front of it and ShowDialog
            // blocks until it closes.
            var aboutWindow = new About()
            {
                Owner = Application.Current.MainWindow,
            };
            aboutWindow.ShowDialog();
        }

        private void btnZoomToFit_Click(object sender, RoutedEventArgs e)
        {
            // Fits the chart surface to the X data range held by the sidebar view model.
            SciChartVM.ZoomToFit(SciChartSurface, VM.XAxisInfo.XAxisDataRange);
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_Scope, DocumentLinks.Tools_Scope);
        }

        /// <summary>
        /// Handling the tunnelling preview event stops the button-up from reaching the control, so
        /// logging does not start when the channel check fails.
        /// </summary>
        private void StartLog_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (false == VM.CheckUserVariableChannels())
            {
                e.Handled = true;
            }
        }
    }
}
