/*
 * Code-behind for the axis testing panel, which forwards the jog, move, home and back-and-forth
 * button events to the AxisTestingVM in its DataContext and awaits each call. Before a jog starts,
 * the handler checks that the axis is in the required control mode. If it is not, the handler
 * requests a mode switch and, on success, tells the user to press again instead of moving. A
 * messenger subscription clears the four move toggle buttons when the current action becomes none,
 * running the change on the UI dispatcher whichever thread sends the message.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using KsTuning.Controls;
using KsTuning.Utils;
using log4net;

namespace KsTuning.View
{
    /// <summary>
    /// Interaction logic for AxisTesting.xaml
    /// </summary>
    public partial class AxisTesting : KUserControl
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly DependencyProperty IsSettingsVisibleProperty =
            DependencyProperty.Register(
                "IsSettingsVisible",
                typeof(bool),
                typeof(AxisTesting),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        
        public AxisTesting()
        {
            InitializeComponent();
            Messenger.Default.Register<CurrentActionChangedToNoneMessage>(this,
                (_) =>
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() => 
                    {
                        // Setting IsChecked to false raises Unchecked, not Checked, so this reset
                        // starts no new action.
                        btnAbsMove.IsChecked = false;
                        btnRelativeMove.IsChecked = false;
                        btnHome.IsChecked = false;
                        btnBackForth.IsChecked =false;
                    });
                });
        }

        /// <summary>
        /// Returns null when the DataContext is absent or of another type, yet every handler below
        /// calls through it.
        /// </summary>
        public AxisTestingVM VM
        {
            get { return this.DataContext as AxisTestingVM; }
        }

        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { SetValue(IsSettingsVisibleProperty, value); }
        }
           
        private void btnViewHelp_Click(object sender, RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(Constants.CONCEPT_HOMING_PAGE, Constants.MOTION_RUNTIME_HELP_HOME_PAGE);
        }

        /// <summary>
        /// This is a tunneling preview event, so it fires before the button handles the press
        /// itself. It passes false to Jog for the backward direction.
        /// </summary>
        private async void BackwardJogButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!VM.IsInDesiredControlMode)
            {
                var ret = await VM.SwtichMode();
                if (ret)
                {
                    KMessageBox.Show(Locator.MainWindow, LAN.PRESS_JOG_AGAIN_TO_MOVE);
                }

                // Returns even after a successful switch, so the press that caused the switch
                // never starts motion.
                return;
            }

            await VM.Jog(false);
        }

        private async void ForwardJogButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!VM.IsInDesiredControlMode)
            {
                var ret = await VM.SwtichMode();
                if (ret)
                {
                    KMessageBox.Show(Locator.MainWindow, LAN.PRESS_JOG_AGAIN_TO_MOVE);
                }

                return;
            }

            await VM.Jog(true);
        }

        /// <summary>
        /// Releasing the left button stops whatever action the view model is running.
        /// </summary>
        private async void JobButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            await VM.StopAction();
        }

        /// <summary>
        /// Runs only when the button becomes checked. The message handler in the constructor clears
        /// the button again once the action ends.
        /// </summary>
        private async void btnAbsMove_Checked(object sender, RoutedEventArgs e)
        {
            await VM.AbsoluteMove();
        }
        
        private async void btnRelativeMove_Checked(object sender, RoutedEventArgs e)
        {
            await VM.RelativeMove();
        }
        
        private async void btnHome_Checked(object sender, RoutedEventArgs e)
        {
            await VM.Home();
        }

        private async void btnBackForth_Checked(object sender, RoutedEventArgs e)
        {
            await VM.BackForthMove();
        }
    }
}
