using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Utility class for loading project files (*.kst) from disk.
    /// </summary>
    public class ProjectLoader : IProjectLoader
    {
        private readonly IConfigBackupper _configBackupper;

        private readonly IFileReader _fileReader;

        private readonly ISubsystemDataInteractiveLoadingAndDownloading _interactiveLoadingAndDownloading;

        private readonly IProjectInitializer _projectInitializer;

        private readonly IKMessageBoxService _kMessageBoxService;

        private readonly IToastMessageShower _toastMessageShower;

        private readonly IProjectCloser _projectCloser;

        private readonly IDataGenerator _dataGenerator;

        private readonly IHardwareInfoUpdater _hardwareInfoUpdater;

        public ProjectLoader(
            IConfigBackupper configBackupper,
            IFileReader fileReader,
            ISubsystemDataInteractiveLoadingAndDownloading dataLoader,
            IProjectInitializer projectInitializer,
            IKMessageBoxService kMessageBoxService,
            IToastMessageShower toastMessageShower,
            IProjectCloser projectCloser,
            IDataGenerator dataGenerator,
            IHardwareInfoUpdater hardwareInfoUpdater)
        {
            _configBackupper = configBackupper;
            _fileReader = fileReader;
            _interactiveLoadingAndDownloading = dataLoader;
            _projectInitializer = projectInitializer;
            _kMessageBoxService = kMessageBoxService;
            _toastMessageShower = toastMessageShower;
            _projectCloser = projectCloser;
            _dataGenerator = dataGenerator;
            _hardwareInfoUpdater = hardwareInfoUpdater;
        }

        /// <summary>
        /// Show file dialogue, and load the selected project file.
        /// </summary>
        public async Task OpenKstFile_WithDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = ProjectSaver.FILE_FILTER
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            await OpenKstFileCore(dialog.FileName);
        }

        /// <summary>
        /// Load the specified project file.
        /// </summary>
        /// <param name="filePath">The specified file path</param>
        public async Task OpenKstFileCore(string filePath)
        {
            // 备份参数配置
            var configStateBackup = _configBackupper.CreateBackup();

            // A null result means the file could not be read; the current project is left
            // untouched and the backup is simply dropped.
            SubsystemData fileData = _fileReader.TryReadFile(filePath);
            if (fileData == null)
            {
                // Error handled in _fileReader.TryReadFile
                return;
            }

            // Close project
            // (Closing is done for cleaning up current project's states in motion servers.
            //  We are doing this before loading fileData, so that the fileData's
            //  loading result wouldn't be affected by previous project's data)
            _projectCloser.CloseProject();

            // load and download fileData into current system.
            try
            {
                // The backup taken before closing is handed over so the loader can restore the
                // previous configuration if loading fails or is cancelled.
                CancelAction result = await _interactiveLoadingAndDownloading.LoadAndDownload(fileData, configStateBackup);

                // On cancel the previous project is already closed, so hardware info and project
                // state are not updated here.
                if (result == CancelAction.True)
                {
                    _toastMessageShower.ShowToastMessage(LAN.OPEN_FILE_CANCELED, MessageDuration.Short);

                    return;
                }

            }
            catch (Exception ex)
            {
                // Any failure during loading ends the open here; the project is not initialised
                // and no success toast is shown.
                _kMessageBoxService.ShowDialogue(string.Format(LAN.EORROR_OCCURRED_WHEN_OPEN_FILE, Path.GetFileName(filePath)) + Environment.NewLine + Environment.NewLine + ex.Message);
                return;
            }

            // 更新硬件信息
            _hardwareInfoUpdater.UpdateHardwareInfo();

            // after loading project sucessfully, update to project model
            // use data load from file in order to capture changes during loading

            // 之前的版本可能与当前的版本在数据结构上有些差异
            // 从之前版本打开并保存的 kst 文件可能与原来有些差异。
            // 通过比较打开的 kst 与将其加载进程序后保存
            // 得到的 kst 数据来确定两者是否相等。
            bool isDifferent = IsDifferent(fileData, _dataGenerator.ToSubsystemData());

            // The dirty flag comes from the round-trip comparison, so a file written by an older
            // format opens as modified.
            _projectInitializer.InitProject(filePath, isDifferent);

            _toastMessageShower.ShowToastMessage(string.Format(LAN.OPEN_FILE_SUCCESS, Path.GetFileNameWithoutExtension(filePath)), MessageDuration.Short);
        }

        /// <summary>
        /// 判断两个 SubsytemData 是否相等
        /// </summary>
        private static bool IsDifferent(SubsystemData fileData, SubsystemData newData)
        {
            // Any serialization failure counts as a difference, so the project is marked as
            // changed rather than wrongly clean.
            try
            {
                // 比较两个数据序列化后的字符串是否相等来判断
                string oldText = SerializeToXml(fileData);
                string newText = SerializeToXml(newData);

                // Ordinal comparison of the compact XML; any change in element order or formatting
                // also counts as different.
                return !string.Equals(oldText, newText, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// 将类转换为 Xml 字符串
        /// </summary>
        private static string SerializeToXml(SubsystemData data)
        {
            // A null input yields an empty string, so null compared with non-null data reads as
            // different.
            if (data == null)
            {
                return string.Empty;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(SubsystemData));

            using (StringWriter stringWriter = new StringWriter())
            {
                // No indentation and no XML declaration keep the two texts comparable byte for
                // byte.
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings() 
                {
                    Indent = false,
                    OmitXmlDeclaration = true,
                    Encoding = Encoding.UTF8,
                }))
                {
                    serializer.Serialize(xmlWriter, data);

                    // The text is read inside the XmlWriter using block, before it is disposed.
                    return stringWriter.ToString();
                }
            }
        }
    }
}
