using GDBDEVLib;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// cam table file data transfer interface
  /// </summary>
  public interface ICamTableDataTransfer
    {
    /// <summary>
    /// The device link is passed by ref, so the callee may replace it.
    /// </summary>
    void DownloadCamTableFiles(ref IDeviceLink gdbDeviceLink);
    void UploadCamTableFilesIfNeeded(ref IDeviceLink gdbDeviceLink);
    }
  }
