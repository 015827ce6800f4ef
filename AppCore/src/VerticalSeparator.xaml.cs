/*
 * Code-behind for a separator UserControl whose only own state is Thickness. Thickness is a double
 * dependency property that defaults to 1.0 and has no metadata options, so changing it does not by
 * itself invalidate measure, arrange or render.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Interaction logic for VerticalSeparator.xaml
    /// </summary>
    public partial class VerticalSeparator : UserControl
    {
        /// <summary>
        /// Dependency property of Thickness
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            nameof(Thickness), typeof(double), typeof(VerticalSeparator), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.None)
        );

        /// <summary>
        /// Width property
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public VerticalSeparator()
        {
            InitializeComponent();
        }
    }
}
