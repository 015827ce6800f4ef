/*
 * User control that builds a new AxisModeMismatchVM as its data context on every Loaded event,
 * resolving the control-mode switcher from the shared IoC container.
 */
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for AxisModeMismatch.xaml
    /// </summary>
    public partial class AxisModeMismatch : UserControl
    {
        public AxisModeMismatch()
        {
            InitializeComponent();
            this.Loaded += AxisModeMismatch_Loaded;
        }

        private void AxisModeMismatch_Loaded(object sender, RoutedEventArgs e)
        {
            var ioc = CompositionRoot.Ioc;
            this.DataContext = new AxisModeMismatchVM(ioc.GetInstance<RennoLix.KINGSTAR.TuningCore.IControlModeSwitcher>());
        }
    }
}
