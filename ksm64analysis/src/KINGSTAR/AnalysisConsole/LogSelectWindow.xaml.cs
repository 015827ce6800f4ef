/*
 * Hides the window instead of closing it, both from its button and from a close request, so the
 * same instance can be shown again.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// LogSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogSelectWindow : Window
    {
        public LogSelectWindow()
        {
            InitializeComponent();
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
