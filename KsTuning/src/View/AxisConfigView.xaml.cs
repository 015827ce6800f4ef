/*
 * Hosts the axis configuration user control and exposes IsSettingsVisible, a bool dependency
 * property that bindings or styles can set. The control also subscribes to its own
 * DataContextChanged event.
 */
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.View
{
    /// <summary>
    /// Interaction logic for AxisConfigView.xaml
    /// </summary>
    public partial class AxisConfigView : UserControl
    {
        /// <summary>
        /// Registered with a default of true and no metadata options, so a change in value makes
        /// the framework neither re-measure the layout nor re-render.
        /// </summary>
        public static readonly DependencyProperty IsSettingsVisibleProperty =
            DependencyProperty.Register(
                "IsSettingsVisible",
                typeof(bool),
                typeof(AxisConfigView),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// This is a plain CLR wrapper. XAML bindings set the dependency property directly and skip
        /// this wrapper, so logic added here would not run for them.
        /// </summary>
        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { SetValue(IsSettingsVisibleProperty, value); }
        }

        public AxisConfigView()
        {
            InitializeComponent();
            DataContextChanged += AxisConfigView_DataContextChanged;
        }

        private void AxisConfigView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        { 
        }

    }
}
