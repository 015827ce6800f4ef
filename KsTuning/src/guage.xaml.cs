/*
 * A WPF gauge control that turns a reading into a needle angle. Changing MaxValue, CurrentValue,
 * StartAngle or SweepAngle runs one shared callback, which recomputes the read-only Angle from all
 * four. MaxValue is coerced first, so a negative limit becomes zero. Angle can only be set inside
 * the class.
 */
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    public partial class Gauge : UserControl
    {
        /// <summary>
        /// A negative limit is coerced to 0.0, which UpdateAngle treats as invalid. NaN is not
        /// below zero, so it passes coercion and is caught there instead.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(Gauge),
                new FrameworkPropertyMetadata(100.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnValueChanged,
                    CoerceNonNegative));

        /// <summary>
        /// Not coerced, so the stored value keeps what the caller set; UpdateAngle clamps a local
        /// copy into 0..MaxValue.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(Gauge),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnValueChanged));

        /// <summary>
        /// The default matches StartAngle's default because UpdateAngle does not run until an input
        /// changes.
        /// </summary>
        private static readonly DependencyPropertyKey AnglePropertyKey =
            DependencyProperty.RegisterReadOnly("Angle", typeof(double), typeof(Gauge),
                new FrameworkPropertyMetadata(-90.0));

        public static readonly DependencyProperty AngleProperty = AnglePropertyKey.DependencyProperty;

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(Gauge),
                new FrameworkPropertyMetadata(-90.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnValueChanged));

        public static readonly DependencyProperty SweepAngleProperty =
            DependencyProperty.Register("SweepAngle", typeof(double), typeof(Gauge),
                new FrameworkPropertyMetadata(360.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnValueChanged));

        public Gauge()
        {
            InitializeComponent();
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            private set { SetValue(AnglePropertyKey, value); }
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }

        /// <summary>
        /// Shared by all four inputs, so any single change recomputes Angle from their current
        /// values.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Gauge)d).UpdateAngle();
        }

        private static object CoerceNonNegative(DependencyObject d, object v)
        {
            return ((double)v < 0.0) ? 0.0 : v;
        }

        private void UpdateAngle()
        {
            double max = MaxValue;
            double cur = CurrentValue;
            // A zero, NaN or infinite limit gives no usable ratio, so the needle rests at
            // StartAngle.
            if (max <= 0.0 || double.IsNaN(max) || double.IsInfinity(max))
            {
                Angle = StartAngle;
                return;
            }
            if (cur < 0.0) cur = 0.0;
            if (cur > max) cur = max;
            // With MaxValue 100, CurrentValue 25, StartAngle -90 and SweepAngle 360, the ratio is
            // 0.25 and Angle is 0. A reading of 150 clamps to 100 and gives 270.
            double ratio = cur / max;
            Angle = StartAngle + ratio * SweepAngle;
        }
    }
}
