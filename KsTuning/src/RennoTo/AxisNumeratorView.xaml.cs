/*
 * A user control that shows one numerator of the BusSlave in its DataContext, picking binding
 * paths from the Type dependency property. The bindings are built in code when the control loads,
 * so Type must hold its final value by then; later changes to Type do not rebind. The parent's
 * copy flag drives the checkbox and the visibility of both value text blocks, and the checkbox is
 * collapsed when the parent has no found device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// AxisNumeratorView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AxisNumeratorView : UserControl
    {
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type",
                typeof(AxisNumeratorType), typeof(AxisNumeratorView),
                new FrameworkPropertyMetadata(AxisNumeratorType.Numerator,
                    FrameworkPropertyMetadataOptions.None));

        public AxisNumeratorView()
        {
            InitializeComponent();
            this.Loaded += AxisUnitControl_Loaded;
        }

        private void AxisUnitControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both visibility bindings read the same copy flag; the saved-value one differs only
            // by passing "Inverted" to the converter.
            var bindingVisible = new Binding(this.IsCopyCheckedPath);
            bindingVisible.Converter = this.FindResource("BoolToCollapsed") as IValueConverter;

            var bindingInvisible = new Binding(this.IsCopyCheckedPath);
            bindingInvisible.Converter = this.FindResource("BoolToCollapsed") as IValueConverter;
            bindingInvisible.ConverterParameter = "Inverted";

            this.ckbCopy.SetBinding(ToggleButton.IsCheckedProperty, new Binding(IsCopyCheckedPath));
            this.tbFoundValue.SetBinding(TextBlock.TextProperty, new Binding(FoundValuePath));
            this.tbFoundValue.SetBinding(VisibilityProperty, bindingVisible);

            this.tbSavedValue.SetBinding(TextBlock.TextProperty, new Binding(ValuePath));
            this.tbSavedValue.SetBinding(VisibilityProperty, bindingInvisible);

            // VM casts the DataContext, so a DataContext that is not a BusSlave throws here.
            if(VM.Parent.Found == null)
            {
                this.ckbCopy.Visibility = Visibility.Collapsed;
            }
        }

        public BusSlave VM => (BusSlave)this.DataContext;

        public string ValuePath
        {
            get
            {
                // Every Type falls through to "Numerator", so found and saved text blocks read the
                // same property name.
                switch(this.Type)
                {
                    case AxisNumeratorType.Numerator:
                    case AxisNumeratorType.ExtraNumerator:
                    default: return "Numerator";
                }
            }
        }

        public string IsCopyCheckedPath
        {
            get
            {
                switch(this.Type)
                {
                    case AxisNumeratorType.ExtraNumerator: return "Parent.CopyExtraNumerator";
                    case AxisNumeratorType.Numerator:
                    default: return "Parent.CopyNumerator";
                }
            }
        }
        /// <summary>
        /// For any Type this yields "Parent.Found.Numerator".
        /// </summary>
        public string FoundValuePath => "Parent.Found." + ValuePath;

        public AxisNumeratorType Type
        {
            get { return (AxisNumeratorType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
    }
}
