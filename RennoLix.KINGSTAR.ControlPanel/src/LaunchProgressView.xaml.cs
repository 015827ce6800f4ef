/*
 * Progress window that closes itself about three seconds after loading when autoClose is true;
 * otherwise other code must close it.
 */
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class LaunchProgressView : Window
    {
        public LaunchProgressView(bool autoClose)
        {
            InitializeComponent();

            if (autoClose)
            {
                Loaded += RestartProxyProgress_Loaded;
            }
        }

        async void RestartProxyProgress_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(3000);
            Close();
        }
    }
}
