/*
 * Code-behind for the channels view that only loads its XAML-defined content.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using RennoLix.KINGSTAR.AppCore;
using System.Windows.Controls;


namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Interaction logic for ChannelsView.xaml
    /// </summary>
    public partial class ChannelsView : UserControl
    {
        public ChannelsView()
        {
            InitializeComponent();
        }
    }
}
