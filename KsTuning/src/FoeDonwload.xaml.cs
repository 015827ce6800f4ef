/*
 * Code-behind for the window that downloads a local file to a slave. Clicking the button checks
 * that the file exists, disables the window while FoeDownloadVM.ExecuteDownload runs, then closes
 * the window. A toast naming the slave file appears only when the download reports success.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// 从电脑向从站下载文件的界面
    /// </summary>
    public partial class FoeDonwload: Window
    {
        public FoeDonwload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext
        /// </summary>
        public FoeDownloadVM VM => DataContext as FoeDownloadVM;

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The existence check runs before any slave access, so a missing path only shows a
            // message and leaves the window open.
            if (!System.IO.File.Exists(VM.LocalFilePath))
            {
                KMessageBox.Show(Locator.MainWindow, string.Format(LAN.FILE_DOES_NOT_EXIST, VM.LocalFilePath));
                return;
            }

            // Disabling the window while awaiting prevents a second click from starting a parallel
            // download.
            IsEnabled = false;
            var result = await VM.ExecuteDownload();
            IsEnabled = true;
            Close();
            if (result)
                Locator.ToastMessageShower.ShowToastMessage(string.Format(LAN.DOWNLOAD_TO_FILE_SUCCESS, VM.FileNameInSlave));
        }
    }
}
