using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class MainWindow
    {
        /// <summary>
        /// The page buttons carry their Page in Tag; the window shows it when the message comes
        /// back.
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new OnPageChanged((Page)((FrameworkElement)sender).Tag));
        }
    }
}
