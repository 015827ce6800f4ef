/*
 * Code-behind for a user control that shows a number. The number, a brush, a highlighted flag and
 * a flag that allows toggling the highlight are all dependency properties, so the control's XAML
 * and its users can bind to them. A left-button release on the panel flips the highlight only when
 * toggling is allowed. Both flags bind two-way by default, so a toggle made by clicking goes back
 * to a bound source property without the binding having to ask for it.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class CircleNumber : UserControl
    {
        /// <summary>
        /// No default is given, so Number starts at 0.
        /// </summary>
        public static readonly DependencyProperty NumberProperty =
           DependencyProperty.Register("Number", typeof(int), typeof(CircleNumber), new FrameworkPropertyMetadata());

        /// <summary>
        /// The default is one opaque brush with RGB 48, 118, 188, and every instance shares it
        /// until it sets its own.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(CircleNumber), new FrameworkPropertyMetadata(new SolidColorBrush(new Color {R=48, G = 118, B = 188, A =255})));

        /// <summary>
        /// Two-way by default, so the change made in the click handler reaches the bound source.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(CircleNumber), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsAllowToSwitchHighlightByClickingProperty =
            DependencyProperty.Register("IsAllowToSwitchHighlightByClicking", typeof(bool), typeof(CircleNumber), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public CircleNumber()
        {
            InitializeComponent();
        }

        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        public bool IsAllowToSwitchHighlightByClicking
        {
            get { return (bool)GetValue(IsAllowToSwitchHighlightByClickingProperty); }
            set { SetValue(IsAllowToSwitchHighlightByClickingProperty, value); }
        }

        /// <summary>
        /// This handler is attached in the XAML. When the flag is off, clicks leave IsHighlighted
        /// as it is.
        /// </summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(IsAllowToSwitchHighlightByClicking)
            {
                IsHighlighted = !IsHighlighted;
            }
        }
    }
}
