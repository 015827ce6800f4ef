/*
 * Edits a numerator or denominator input through the tbValue text box, whose Text is bound on
 * Loaded to a path chosen by the Type dependency property.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for AxisUnitEditor.xaml
    /// </summary>
    public partial class AxisUnitEditor : UserControl
    {
        public AxisUnitEditor()
        {
            InitializeComponent();

            this.Loaded += this.AxisUnitControl_Loaded;
        }

        /// <summary>
        /// SetBinding replaces any earlier binding on Text, so a change to Type after loading only
        /// takes effect on the next Loaded event.
        /// </summary>
        private void AxisUnitControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbValue.SetBinding(
                TextBox.TextProperty,
                new TextBinding(this.ValuePath));
        }

        public string ValuePath
        {
            get
            {
                // A Numerator Type binds to NumeratorInput and a Denominator Type binds to
                // DenominatorInput. Any other value falls back to NumeratorInput, as does the
                // default Type.
                switch(this.Type)
                {
                    case AxisUnitType.Numerator:
                        return "NumeratorInput";
                    case AxisUnitType.Denominator:
                        return "DenominatorInput";
                    default:
                        return "NumeratorInput";
                }
            }
        }

        public AxisUnitType Type
        {
            get { return (AxisUnitType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(AxisUnitType), typeof(AxisUnitEditor),
                new FrameworkPropertyMetadata(AxisUnitType.Numerator, FrameworkPropertyMetadataOptions.None));
    }
}
