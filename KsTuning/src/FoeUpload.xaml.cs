/*
 * Code-behind for the window that uploads a file from a slave to the computer. It disables itself
 * during FoeUploadVM.ExecuteUpload, closes afterwards, and shows a success toast only when the
 * upload returned true.
 */
using System.IO;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// 从从站向电脑上载文件的窗口
    /// </summary>
    public partial class FoeUpload: Window
    {
        public FoeUpload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext
        /// </summary>
        public FoeUploadVM VM => DataContext as FoeUploadVM;

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            var result = await VM.ExecuteUpload();
            IsEnabled = true;
            Close();

            // Path.GetFileName keeps only the last component of the slave file name for the toast.
            if (result)
                Locator.ToastMessageShower.ShowToastMessage(string.Format(LAN.UPLOAD_FILE_SUCCESS, Path.GetFileName(VM.FileNameInSlave)));
        }
    }
}
