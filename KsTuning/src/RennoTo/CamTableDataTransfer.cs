using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GDBDEVLib;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Moves the cam table files (the position .bin files and their list) between the project's
    /// KINGSTAR files folder and the PLC target, through LogicLab's device link. On the target they
    /// sit in its file root under the same names.
    /// </summary>
    public class CamTableDataTransfer : ICamTableDataTransfer
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ICamTableDataSerializer _camTableDataSerializer;
        private readonly IDeviceLinkHelper _deviceLinkHelper;

        public CamTableDataTransfer(ICamTableDataSerializer camTableDataSerializer, IDeviceLinkHelper deviceLinkHelper)
        {
            _camTableDataSerializer = camTableDataSerializer;
            _deviceLinkHelper = deviceLinkHelper;
        }

        /// <summary>
        /// Sends every cam file of the project; a failed copy throws and fails the download.
        /// </summary>
        public void DownloadCamTableFiles(ref IDeviceLink gdbDeviceLink)
        {
            var link = Open(ref gdbDeviceLink);
            foreach (var filePath in _camTableDataSerializer.GetCamFilesPaths().Where(File.Exists))
            {
                _deviceLinkHelper.GDBCopyFileToDevice(link, filePath, Path.GetFileName(filePath));
            }
        }

        /// <summary>
        /// A project opened without its cam files (another computer, say) takes them from the
        /// target: the list file first, then each file it names. A target without them leaves the
        /// folder as it is.
        /// </summary>
        public void UploadCamTableFilesIfNeeded(ref IDeviceLink gdbDeviceLink)
        {
            var folder = _camTableDataSerializer.GetCamFilesFolder();
            var listFilePath = Path.Combine(folder, AppConstants.CAMTABLE_POSITION_FILE_LIST_FILE);
            if (File.Exists(listFilePath))
                return;

            // The list is put in place last, so that a transfer broken off is tried again next time.
            var listTempPath = Path.GetTempFileName();
            try
            {
                var link = Open(ref gdbDeviceLink);
                _deviceLinkHelper.GDBCopyFileFromDevice(link, Path.GetFileName(listFilePath), listTempPath);
                Directory.CreateDirectory(folder);
                var fileNames = File.ReadAllText(listTempPath).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var fileName in fileNames.Select(f => f.Trim()))
                {
                    _deviceLinkHelper.GDBCopyFileFromDevice(link, fileName, Path.Combine(folder, fileName));
                }
                File.Copy(listTempPath, listFilePath, true);
            }
            catch (Exception ex)
            {
                _logger.Info("No cam table files taken from the target: " + ex.Message);
            }
            finally
            {
                File.Delete(listTempPath);
            }
        }

        private object Open(ref IDeviceLink gdbDeviceLink)
        {
            if (gdbDeviceLink == null)
                gdbDeviceLink = (IDeviceLink)_deviceLinkHelper.GetDeviceLink();
            return gdbDeviceLink;
        }
    }
}
