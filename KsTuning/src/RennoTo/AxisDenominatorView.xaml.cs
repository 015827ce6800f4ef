/*
 * Once loaded, binds the Text of the tbSavedValue text block to a property path on its data
 * context, with the path taken from ValuePath. Type can be set from XAML, but ValuePath returns
 * "Denominator" for every Type value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for AxisDenominatorView.xaml
    /// </summary>
    public partial class AxisDenominatorView : UserControl
    {
        public AxisDenominatorView()
        {
            InitializeComponent();

            this.Loaded += this.AxisUnitControl_Loaded;
        }

        /// <summary>
        /// The binding is made on Loaded, after XAML property values are applied, so a later change
        /// to Type does not rebind.
        /// </summary>
        private void AxisUnitControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbSavedValue.SetBinding(
                TextBlock.TextProperty, 
                new Binding(this.ValuePath));
        }

        public string ValuePath
        {
            get
            {
                var type = this.Type;

                return "Denominator";
            }
        }

        public AxisDenominatorType Type
        {
            get { return (AxisDenominatorType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(AxisDenominatorType), typeof(AxisDenominatorView),
                new FrameworkPropertyMetadata(AxisDenominatorType.Denominator, FrameworkPropertyMetadataOptions.None));
    }
}
