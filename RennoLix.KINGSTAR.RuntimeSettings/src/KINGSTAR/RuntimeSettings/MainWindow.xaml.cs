/*
 * Code-behind for the main window. It takes MainWindowVM from Locator as its data context and
 * announces closing through the MvvmLight Messenger. Through IWindow, it lets callers set dialogue
 * ownership and hit testing. It also switches horizontal scrolling off while the NIC settings page
 * is selected.
 */
using RennoLix.KINGSTAR.AppCore;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class MainWindow : Window, IWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            // Locator.Register must have run before this, or the container cannot supply the view
            // model.
            DataContext = Locator.MainWindowVM;

            Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            // Ctrl+Alt+L, using the left modifier keys, opens a Logs folder under the user's
            // roaming application data. Any failure, such as a missing folder, is swallowed.
            this.KeyDown += (s, e) =>
            {
                try
                {
                    // Hidden command to open KS log folder
                    if (e.Key == Key.L && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                        Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RennoLix", "KINGSTAR", "RuntimeSettings", "Logs"));
                    }
                }
                catch(Exception)
                {
                }
            };

            // Checked and Unchecked share one handler, so the scroll setting follows the radio
            // button both ways.
            rdoNicSettings.Checked += PageSelectionChanged;
            rdoNicSettings.Unchecked += PageSelectionChanged;
        }

        private void PageSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Disable scrolling for NIC settings page because the scroll interferes with
            // dynamic resizing of the tables when their remove/add buttons are pushed
            this.ContentScroller.HorizontalScrollBarVisibility = rdoNicSettings.IsChecked == true ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
        }

        public bool OwnWindow(Window windowToBeOwned)
        {
            // Makes this window the owner of the given one; the return value is always true.
            windowToBeOwned.Owner = this;
            return true;
        }

        void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            Messenger.Default.Send(new OnAppClosingMessage());
        }

        bool IWindow.IsHitTestVisible
        {
            set
            {
                this.IsHitTestVisible = value;
            }
        }
    }
}
