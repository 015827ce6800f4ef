using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Visuals;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The scope's window: the sidebar, the chart and the channel rows. Once loaded it takes its
    /// view model, shows the chart's axes, starts watching the EtherCAT link and offers the
    /// connection dialog; it opens the channel editor for a channel's add or edit command.
    /// </summary>
    public partial class MainWindow : Window, IWindow
    {
        private readonly CancellationTokenSource _monitoring = new CancellationTokenSource();

        public MainWindow()
        {
            InitializeComponent();
            PrimarySciChartSurface = primarySurface;
            Messenger.Default.Register<AddingOrEditingChannelMessage>(this, openChannelEditor);
            Messenger.Default.Register<EthercatDisconnected>(this, _ => new EcatDisconnectedDialogue { Owner = this }.Show());
        }

        /// <summary>
        /// The chart surface of the main window, on which the logger draws.
        /// </summary>
        public static SciChartSurface PrimarySciChartSurface { get; private set; }

        private MainWindowVM VM => DataContext as MainWindowVM;

        public bool OwnWindow(Window windowToBeOwned)
        {
            try
            {
                windowToBeOwned.Owner = this;
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = Locator.MainWindowVM;
            var chart = Locator.SciChartVM;
            primarySurface.XAxis = chart.XAxis;
            // Wheel zoom and drag pan act on the chart's zoom/pan target.
            mouseWheelZoom.Chart = chart;
            zoomPan.Chart = chart;
            showYAxes(chart);
            chart.YAxes.CollectionChanged += (s, a) => showYAxes(chart);

            VM.KsModel.StartMonitoringSubsystem(_monitoring.Token);
            VM.Initialize();
        }

        private void showYAxes(ISciChartVM chart)
        {
            primarySurface.YAxes.Clear();
            foreach (var axis in chart.YAxes)
            {
                primarySurface.YAxes.Add(axis);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _monitoring.Cancel();
            VM?.MainWindowClosing();
        }

        private void openChannelEditor(AddingOrEditingChannelMessage message)
        {
            var ksModel = SimpleIoc.Default.GetInstance<IKsModel>();
            var slaves = (IKsSlaves)ksModel;
            var logTypeSelection = new LogTypeSelectionVM(message.IsAdding, message.Channel, slaves);
            var deviceSource = new DeviceSourceEditorVM(message.IsAdding, message.Channel, slaves,
                (IAxisIoEnableStatus)ksModel, logTypeSelection);
            var userVariableEditor = new UserVariableEditorVM(message.Channel, Locator.UserVariables);
            var modifier = new ChannelModifier(message.Channel, Locator.ChannelsOwner, logTypeSelection, deviceSource, userVariableEditor);
            var editor = new ChannelEditor
            {
                DataContext = new ChannelEditorVM(message.IsAdding, message.Channel, modifier, logTypeSelection, deviceSource, userVariableEditor),
                Owner = this
            };
            editor.ShowDialog();
        }
    }
}
