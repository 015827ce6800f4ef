/*
 * UserControl that wraps the ToggleButton named InnerToggleButton and exposes its state as the
 * bindable Toggled property. Setting Toggled pushes the value into IsChecked through the change
 * callback, and the Checked and Unchecked handlers write it back. The two stay in step from either
 * side without looping, because each write finds the other side already equal. The remaining three
 * properties only hold values for the XAML to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Interaction logic for KToggle.xaml
    /// </summary>
    public partial class KToggle : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a plain binding on Toggled sends user clicks back to the
        /// source.
        /// </summary>
        public static readonly DependencyProperty ToggledProperty = DependencyProperty.Register("Toggled", typeof(bool), typeof(KToggle),
            new FrameworkPropertyMetadata(((bool)(false)), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback(OnToggledPropertyChanged)));

        /// <summary>
        /// Runs only when the value actually changes, so the default false does not touch IsChecked
        /// on its own.
        /// </summary>
        private static void OnToggledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((KToggle)d).InnerToggleButton.IsChecked = (bool)e.NewValue;
        }

        /// <summary>
        /// The default brush in metadata is one object shared by every KToggle that does not set
        /// its own.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(SolidColorBrush),
            typeof(KToggle), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty IsTextVisibleProperty = DependencyProperty.Register("IsTextVisible", typeof(bool), typeof(KToggle),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty TextPaddingProperty = DependencyProperty.Register("TextPadding", typeof(Thickness), typeof(KToggle),
            new FrameworkPropertyMetadata(new Thickness(10, 0, 0, 0)));

        public KToggle()
        {
            InitializeComponent();
        }

        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            set { SetValue(ToggledProperty, value); }
        }

        public SolidColorBrush BackgroundBrush
        {
            get { return (SolidColorBrush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        public bool IsTextVisible
        {
            get { return (bool)GetValue(IsTextVisibleProperty); }
            set { SetValue(IsTextVisibleProperty, value); }
        }

        public Thickness TextPadding
        {
            get { return (Thickness)GetValue(TextPaddingProperty); }
            set { SetValue(TextPaddingProperty, value); }
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            Toggled = true;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Toggled = false;
        }
    }
}
