/*
 * Code-behind for an axis tuning panel that passes button events to the AxisTestingVM held as its
 * DataContext. Jog buttons start a jog on left-button down, and a left-button up stops the current
 * action. If the axis is not yet in the desired control mode, the first press only switches the
 * mode and asks the user to press again. Move, home and back-and-forth buttons start their motion
 * when they become checked. IsSettingsVisible defaults to true.
 */
using KsTuning.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using Microsoft.Win32;
using KScope;
using LAN = KsLanguage.LAN;

namespace KsTuning
{
    public partial class AxisTesting : KUserControl
    {
        public static readonly DependencyProperty IsSettingsVisibleProperty =
            DependencyProperty.Register("IsSettingsVisible", typeof(bool), typeof(AxisTesting), new FrameworkPropertyMetadata(true));

        public AxisTesting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null when the DataContext is not an AxisTestingVM.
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
            // Opens the homing concepts page within the motion runtime help and passes in the
            // shared message box service.
            HtmlViewer.OpenHtmlPage(DocumentLinks.Concepts_Homing,
                DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }

        private async void BackwardJogButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press that triggers the mode switch never jogs, and the prompt appears only when
            // SwitchMode reports success.
            if(!VM.IsInDesiredControlMode)
            {
                bool res = await VM.SwitchMode();

                if (res)
                {
                    KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.PRESS_JOG_AGAIN_TO_MOVE);
                }

                return;
            }

            // false selects the backward direction, while the forward handler passes true.
            await VM.Jog(false);
        }

        private async void ForwardJogButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!VM.IsInDesiredControlMode)
            {
                bool res = await VM.SwitchMode();

                if (res)
                {
                    KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.PRESS_JOG_AGAIN_TO_MOVE);
                }

                return;
            }

            await VM.Jog(true);
        }

        private async void JobButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button stops whatever action the view model is currently running.
            await VM.StopAction();
        }

        private async void btnAbsMove_Checked(object sender, RoutedEventArgs e)
        {
            await VM.AbsoluteMove();
        }

        private async void btnBackwardRelativeMove_Checked(object sender, RoutedEventArgs e)
        {
            await VM.BackwardRelativeMove();
        }

        private async void btnForwardRelativeMove_Checked(object sender, RoutedEventArgs e)
        {
            await VM.ForwardRelativeMove();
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
