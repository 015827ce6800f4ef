/*
 * Fades a toast in for each message and fades it out only once the last overlapping request's
 * delay ends. _showingCount tracks the requests still waiting, and a later message replaces the
 * shown text.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RennoLix.KINGSTAR.AppCore
{
    public partial class ToastMessageView : UserControl
    {
        private int _showingCount = 0;

        public ToastMessageView()
        {
            InitializeComponent();
            Opacity = 0;
        }

        public async void ShowToastMessage(string msg, MessageDuration time = MessageDuration.Short)
        {
            _showingCount++;

            tbMessage.Text = msg;

            double animationTime = 0.3;

            // The animation starts from opacity 0 on each call, so a new message restarts the
            // fade-in even while the toast is visible.
            var showStoryboard = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(animationTime));
            BeginAnimation(OpacityProperty, showStoryboard);

            // The MessageDuration value is used as the delay in milliseconds.
            await Task.Delay((int)time);

            _showingCount--;

            if (_showingCount == 0)
            {
                var closestoryboard = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(animationTime));
                BeginAnimation(OpacityProperty, closestoryboard);
            }
        }
    }
}
