/*
 * Draws a progress bar in two modes, using two star-sized grid columns and a rectangle. In
 * determinate mode, PercentDone sets the column widths so the filled column takes that share of
 * the bar. In indeterminate mode, Initialize runs a repeating margin animation that slides a
 * 20-unit-wide rectangle across the bar. Changing IsIndeterminent or the control's visibility
 * reruns Initialize. SafeCall moves UI work onto the dispatcher when it is called from another
 * thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for IZProgressBar.xaml
    /// </summary>
    public partial class IzProgressBar : INotifyPropertyChanged
    {
        private bool _animationStarted;
        private bool _isIndeterminent;
        private double _percentDone;

        public bool AnimationStarted
        {
            get => _animationStarted;
            set
            {
                _animationStarted = value;
                OnNotifyPropertyChanged("AnimationStarted");
            }
        }

        public bool IsIndeterminent
        {
            get => _isIndeterminent;
            set
            {
                _isIndeterminent = value;
                OnNotifyPropertyChanged("IsIndeterminent");
                SafeCall(Initialize);
            }
        }

        public double PercentDone
        {
            get => _percentDone;
            set
            {
                // Values outside 0 to 100 throw before the field or the display changes.
                if ((value < 0.0) || (value > 100))
                    throw new Exception($"IzProgressBar: Invalid value passed to percent done. Must be between 0 and 100. Value passed {value}");
                _percentDone = value;
                OnNotifyPropertyChanged("PercentDone");

                // In indeterminate mode, the value is stored and announced, but the columns are
                // left alone.
                if (IsIndeterminent) return;
                SafeCall(SetFillRect);
            }
        }

        private void SafeCall(Action action)
        {
            if (action == null)
                return;

            // Off the UI thread, CheckAccess returns false and BeginInvoke queues the action, so
            // the caller returns before the action runs.
            if (!CheckAccess())
                Dispatcher.BeginInvoke(action);
            else
                action.Invoke();
        }

        private void Initialize()
        {
            // BeginAnimation with null removes any running margin animation, so a switch to
            // determinate mode or a hidden bar does not leave the rectangle sliding.
            if (AnimationStarted)
            {
                IndeterminateRect.BeginAnimation(MarginProperty, null);
                AnimationStarted = false;
            }

            // Only Hidden stops here; a Collapsed bar goes on to reset its layout.
            if (Visibility == Visibility.Hidden) return;

            FillWidth.Width = new GridLength(0.0, GridUnitType.Star);
            NotDoneWidth.Width = new GridLength(100.0, GridUnitType.Star);
            // Height is two units less than the control's height, clamped at zero for very small
            // controls.
            IndeterminateRect.Height = Math.Max(0.0, ActualHeight - 2);
            IndeterminateRect.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);

            if (!IsIndeterminent)
            {
                IndeterminateRect.Width = 0;
                return;
            }

            IndeterminateRect.Width = 20;
            AnimationStarted = true;
            // Moves the left margin from 0 to ActualWidth minus 22 over three seconds, repeating.
            // For example, at ActualWidth 200 the rectangle slides from 0 to 178, then restarts at
            // 0.
            var animation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(ActualWidth - (IndeterminateRect.Width + 2), 0, 0, 0), new Duration(new TimeSpan(0, 0, 3)), FillBehavior.HoldEnd) {RepeatBehavior = RepeatBehavior.Forever};
            IndeterminateRect.BeginAnimation(MarginProperty, animation);
        }

        private void SetFillRect()
        {
            // Star widths split the row in proportion: at PercentDone 30 the columns are 30* and
            // 70*, so 30% is filled; at 0 they are 0* and 100*.
            FillWidth.Width = (PercentDone > 0) ? new GridLength(PercentDone, GridUnitType.Star) : new GridLength(0.0, GridUnitType.Star);
            NotDoneWidth.Width = new GridLength(100.0 - PercentDone, GridUnitType.Star);
            InvalidateVisual();
        }

        public IzProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// visibility change event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Arguments</param>
        private async void IZProgressBar_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Under the default scheduler this runs on a pool thread, so SafeCall queues
            // Initialize through BeginInvoke. The await finishes once it is queued, not once it
            // has run.
            await Task.Factory.StartNew((Action) (() =>
            {
                SafeCall(Initialize);
            }));
        }
    }
}
