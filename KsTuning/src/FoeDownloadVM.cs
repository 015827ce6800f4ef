/*
 * The view model for sending a local file to a slave through FoeWriteFile. It adds a non-empty
 * rule for LocalFilePath to the base class's rules and offers a browse dialog to fill the path.
 * ExecuteDownload returns true on success. On any exception it logs the error, shows a message,
 * and returns false, so callers never see the exception.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using log4net;
using Microsoft.Win32;
using MvvmValidation;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace KsTuning
{
    /// <inheritdoc />
    /// <summary>
    /// 从电脑向从站下载文件的设置界面相关的ViewModel
    /// </summary>
    public class FoeDownloadVM: FoeVM
    {
        public FoeDownloadVM(IModuleVM moduleVM, IModuleModel module) : base(moduleVM, module)
        {
            Validator.AddRule(nameof(LocalFilePath), () => RuleResultHelper.AssertNotNullOrEmpty(LocalFilePath));

            // Validating in the constructor marks the empty fields as errors from the start, so
            // IsExecuteButtonEnabled is false until the user fills them in.
            Validator.ValidateAll();
        }

        private string _localFilePath;
        /// <summary>
        /// 从电脑选择的，要下载到从站的本地文件的路径
        /// </summary>
        public string LocalFilePath
        {
            get { return _localFilePath; }
            set
            {
                if (string.Equals(_localFilePath, value, StringComparison.Ordinal))
                    return;

                _localFilePath = value;
                RaisePropertyChanged(nameof(LocalFilePath));
            }
        }

        private RelayCommand _browseCmd;
        /// <summary>
        /// 浏览本地文件的命令
        /// </summary>
        public RelayCommand BrowseCommand
        {
            get
            {
                return _browseCmd ?? (_browseCmd = new RelayCommand(() =>
                {
                    OpenFileDialog dlg = new OpenFileDialog();

                    // ShowDialog returns a nullable bool. Only an explicit true updates the path,
                    // so cancelling keeps the previous value.
                    if (dlg.ShowDialog() == true)
                    {
                        LocalFilePath = dlg.FileName;
                    }
                }));
            }
        }

        /// <summary>
        /// 执行从电脑向从站下载文件的动作
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ExecuteDownload()
        {
            try
            {
                // uint.Parse throws on text outside 0 to 4294967295, for example "-1" or "abc".
                // That exception lands in the general catch below, like a write failure does.
                await _module.Slave.FoeWriteFile(Bootstrap, FileNameInSlave, uint.Parse(Password), LocalFilePath).WaitAsync();
                return true;
            }
            catch (KsException e)
            {
                // KsException gets its own branch so the message shows the translated error
                // together with its original value instead of the raw exception text.
                _logger.Error(e.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.DOWNLOAD_TO_SLAVE_FAILED + Environment.NewLine + e.Error.ToTranslationWithOriginalValue());
                return false;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.DOWNLOAD_TO_SLAVE_FAILED + Environment.NewLine + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The logger is named after the declaring type, here FoeDownloadVM.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
