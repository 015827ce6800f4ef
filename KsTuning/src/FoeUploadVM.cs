/*
 * The view model for reading a file from a slave into a local file through FoeReadFile.
 * ExecuteUpload first asks for a save path and returns false with no message if the user cancels.
 * A failed read is logged, shown in a message box, and reported as false.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using log4net;
using Microsoft.Win32;

namespace KsTuning
{
    /// <inheritdoc />
    /// <summary>
    /// 从从站向电脑上载文件的设置界面相关的ViewModel
    /// </summary>
    public class FoeUploadVM : FoeVM
    {
        public FoeUploadVM(IModuleVM moduleVM, IModuleModel module) : base(moduleVM, module)
        {
            // It adds no rules of its own; this call applies the base rules so the execute button
            // starts disabled while the slave file name or password is empty.
            Validator.ValidateAll();
        }

        private string _localFilePath;
        /// <summary>
        /// 从电脑选择的，要创建的本地文件的路径
        /// </summary>
        public string LocalFilePath
        {
            get { return _localFilePath; }
            private set
            {
                if (string.Equals(_localFilePath, value, StringComparison.Ordinal))
                    return;

                _localFilePath = value;
                RaisePropertyChanged(nameof(LocalFilePath));
            }
        }

        /// <summary>
        /// 执行从站向电脑上载文件的动作
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ExecuteUpload()
        {
            var saveFileDlg = new SaveFileDialog();
            // The suggested file name joins the module index and custom name with an underscore,
            // for example index 3 and name "Drive" give "3_Drive".
            saveFileDlg.FileName = $"{_moduleVM.Index}_{_moduleVM.CustomName}";

            if (saveFileDlg.ShowDialog() == true)
            {
                try
                {
                    // The path is stored before the read, so it stays set even when the read then
                    // fails.
                    LocalFilePath = saveFileDlg.FileName;
                    // The password must parse as an unsigned 32-bit number. Text such as "-1"
                    // throws, and the general catch reports it.
                    await _module.Slave.FoeReadFile(Bootstrap, FileNameInSlave, uint.Parse(Password), saveFileDlg.FileName).WaitAsync();
                    return true;
                }
                catch (KsException e)
                {
                    _logger.Error(e.ToString());
                    KMessageBox.Show(Locator.MainWindow, LAN.UPLOAD_TO_COMPUTER_FAILED + Environment.NewLine + e.Error.ToTranslationWithOriginalValue());
                    return false;
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    KMessageBox.Show(Locator.MainWindow, LAN.UPLOAD_TO_COMPUTER_FAILED + Environment.NewLine + e.ToString());
                    return false;
                }
            }
            return false;
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
