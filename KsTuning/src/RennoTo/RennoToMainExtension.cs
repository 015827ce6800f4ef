/*
 * Implements IKLabMainExtension as a COM-visible object that keeps project, cam table and device
 * state in step with the host. The static constructor runs once per process to set thread culture,
 * log4net and application resources. Init then copies services from Locator and RennoToLocator
 * into fields, and the other hooks read those fields, so they stay null until Init runs. Loading a
 * node uploads cam files and rebuilds project data, and the save phase of a build rearranges
 * datablocks, syncs Modbus and rewrites cam files. Connecting and downloading both check licenses
 * and locked axis or IO index ranges against RuntimeInfo, and only a download is blocked by them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The fixed Guid and ProgId are the class's COM identity; changing either makes existing
    /// registrations point at nothing.
    /// </summary>
    [Guid("8B8CF377-914D-4ED6-BADB-A684A5B22DD2")]
    [ProgId("RennoTo.RennoToMainExtension")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class RennoToMainExtension : IKLabMainExtension
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ILogicLabProjectInitializer _projectInitializer;

        private IApplicationDatablockArranger _applicationDatablockArranger;

        private AlFramework _alFramework;

        private IModules _modules;

        private ISubsystemConfig _subSystemConfig;

        private ICamObjectRepository _camObjectRepository;

        private IModbusSlaveSyncHelper _modbusSlaveSyncHelper;

        private ICamTableDataSerializer _camTableDataSerializer;

        private ICamTableDataTransfer _camTableDataTransfer;

        private IProgressWindow _progressWindow;

        private IKMessageBoxService _messageBoxService;

        private ILicenseErrorDialogueService _licenseErrorDialogueService;

        /// <summary>
        /// Starts null and is passed by ref to the cam transfer and RuntimeInfo helpers so they can
        /// assign it; OnDisconnected closes whatever link it holds.
        /// </summary>
        private GDBDEVLib.IDeviceLink _gdbDeviceLink;

        static RennoToMainExtension()
        {
            // The user's culture is saved in AppConfig.SystemFormat before this thread switches to
            // the invariant culture, so culture-independent formatting on this thread still leaves
            // the original culture available.
            AppConfig.SystemFormat = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // 設置 log4net
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "log4net.plc.config")));
            // Stores the process id as the log4net global property "pid", so log layouts can
            // reference it.
            log4net.GlobalContext.Properties["pid"] = System.Diagnostics.Process.GetCurrentProcess().Id;
            _logger.Info("Log configured successfully");

            AppConfig.DarkTheme = false;
            // The callback given to AppInit shows the exception text in a message box first and
            // logs it afterwards.
            App.AppInit(
                (s, e) =>
                {
                    System.Windows.Forms.MessageBox.Show(e.ExceptionObject.ToString());
                    _logger.Error(e.ExceptionObject.ToString());
                });
            AppResourceHelper.EnsureApplicationResources();
            KMessageBox.MessageBoxTitle = "KINGSTAR LogicLab";

        }
        /// <summary>
        /// Any failure here is shown, logged and rethrown, so the host still sees Init fail and the
        /// object is left partly set up.
        /// </summary>
        public void Init(Object intf)
        {
            try
            {
                // AlFramework is initialized with the host object before its reference is stored,
                // and initializeTranslation reads _alFramework, so it has to come after that
                // assignment.
                RennoToLocator.AlFramework.Initialize(intf);
                _alFramework = RennoToLocator.AlFramework;
                _projectInitializer = RennoToLocator.LogicLabProjectInitializer;
                _applicationDatablockArranger = RennoToLocator.ApplicationDatablockArranger;
                _modules = Locator.Modules;
                _subSystemConfig = Locator.SubsystemConfig;
                _camObjectRepository = Locator.CamObjectRepository;
                _modbusSlaveSyncHelper = RennoToLocator.ModbusSlaveSyncHelper;
                _camTableDataSerializer = RennoToLocator.CamTableDataSerializer;
                _camTableDataTransfer = RennoToLocator.CamTableDataTransfer;
                _progressWindow = Locator.ProgressWindow;
                _messageBoxService = Locator.KMessageBoxService;
                _licenseErrorDialogueService = Locator.LicenseErrorDialogueService;

                initializeTranslation();

                // Creates the cam files folder, which the serializer returns, so later saves of
                // cam bin files have a folder to write into.
                if (!Directory.Exists(_camTableDataSerializer.GetCamFilesFolder()))
                {
                    Directory.CreateDirectory(_camTableDataSerializer.GetCamFilesFolder());
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        public void OnLoadNode(Object node)
        {
            try
            {
                // Cam table files are uploaded before project data is reset and rebuilt.
                _camTableDataTransfer.UploadCamTableFilesIfNeeded(ref _gdbDeviceLink);

                _projectInitializer.ResetProjectData();
                _projectInitializer.WriteStScriptsIfNecessary();
                _projectInitializer.InitializeEnvironment();
             }
            catch (Exception ex)
            {
                // The localized failure text is followed by three line breaks and then the full
                // exception, and the same text is both shown and logged before rethrowing.
                var message = $"{LAN.READ_PROJECT_FAILED}{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}{ex.ToString()}";
                System.Windows.Forms.MessageBox.Show(message);
                _logger.Error(message);
                throw;
            }
        }

        public enuLogLevels CustomBuild(object device, COMPILATIONPHASE phase)
        {
            if (phase == COMPILATIONPHASE.ONSAVE)
            {
                // Datablocks, Modbus sync and cam files are refreshed only in the save phase that
                // opens a build. The other phases just return LEV_OK.
                onSavingProject();
            }

            return enuLogLevels.LEV_OK;
        }       

        private void onSavingProject()
        {
            try
            {
                // A datablock failure is rethrown, which skips both the Modbus sync and the cam
                // file update below.
                _applicationDatablockArranger.ArrangeApplicationDatablockForIoDevices();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
            try
            {
                // A Modbus sync failure is logged and handed to
                // KDebugger.ThrowExceptionIfDebugOrUnitTest; when that call returns, the cam files
                // are still updated.
                _modbusSlaveSyncHelper.Sync();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }
            updateCamTablePositionFiles();
        }

        private void updateCamTablePositionFiles()
        {
            // Existing bin files are deleted before the new ones are saved, and the file list is
            // written last.
            _camTableDataSerializer.DeleteCamTableBinFiles();
            _camTableDataSerializer.SaveCamTableBinFiles();
            _camTableDataSerializer.SaveCamFileList();
        }

        private void initializeTranslation()
        {
            // The flag is static, so LanManager is initialized only once per process even if more
            // than one instance runs Init.
            if (_translationInitialized)
            {
                return;
            }

            var kstuningLanguage = _alFramework.CurrentLanguage();

            // Only "zh-Hans" and "zh-TW" pick Chinese; any other value, for example "zh-Hant" or
            // "fr", falls back to en_us.
            if (kstuningLanguage == "zh-Hans")
            {
                LanManager.Initialize(LanManager.SupportedLanguages.zh_cn);
            }
            else if (kstuningLanguage == "zh-TW")
            {
                LanManager.Initialize(LanManager.SupportedLanguages.zh_tw);
            }
            else
            {
                LanManager.Initialize(LanManager.SupportedLanguages.en_us);
            }

            _translationInitialized = true;
        }

        private static bool _translationInitialized = false;

        /// <summary>
        /// Runs ScanBusCore on the WPF application dispatcher so its windows are created on the UI
        /// thread; being async void, it returns to the caller at its first await.
        /// </summary>
        public async void ScanBus(Object arg)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () => await ScanBusCore());
        }

        private async Task ScanBusCore()
        {
            try
            {
                // If the runtime is missing, the method stops before any connection attempt and no
                // progress window is opened.
                if (!new KsRuntimeDetector().IsKsRuntimeInstalled())
                {
                    KMessageBox.Show(Locator.MainWindow, LAN.SOFT_MOTION_RUNTIME_NOT_FOUND);
                    return;
                }

                // The object returned by Show is disposed when the block exits, including through
                // the early return, so it is gone before ScanBusView opens.
                using (_progressWindow.Show(LAN.CONNECTING_TO_KINGSTAR))
                {
                    // A null result means the scan succeeded and the view opens; any other string
                    // is treated as error text and shown through GetMessage.
                    var result = await RennoToLocator.ScanBusVM.Scan();
                    if (result != null)
                    {
                        KMessageBox.Show(Locator.MainWindow, GetMessage(result));
                        return;
                    }
                }

                var d = new ScanBusView();
                Locator.MainWindow.OwnWindow(d);
                // ShowDialog blocks until the view closes, and the main window owns it.
                d.ShowDialog();
            }
            catch (Exception ex)
            {
                // Every exception in the scan flow is shown in full, followed by a second box, in
                // English and Chinese, that asks the user to save and restart.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                System.Windows.Forms.MessageBox.Show("IMPORTANT! Please save the project and restart LogicLab right now." + Environment.NewLine + "重要! 請立即儲存並重新開啟LogicLab");
            }
        }

        /// <summary>
        /// The match is case-sensitive. A text containing "EthernetNotConnected" gives only the
        /// cable message, while "Timeout" gives SCAN_FAILED, a line break and then "Timeout".
        /// </summary>
        private static string GetMessage(string exception)
        {
            if (exception.Contains("EthernetNotConnected"))
            {
                return LAN.CABLE_NOT_CONNECTED;
            }
            else
            {
                return LAN.SCAN_FAILED + Environment.NewLine + exception;
            }
        }

        public void SoftMotionHelp(Object arg)
        {
            HtmlViewer.OpenHtmlPage(RennoToConst.HELP_FOR_LOGICLAB_HOME_PAGE, RennoToConst.HELP_FOR_LOGICLAB_HOME_PAGE, _messageBoxService);
        }

        public void OnConnected()
        {
            // RuntimeInfo is refreshed first, because the license check reads
            // RuntimeInfo.LicenseStore and warnLockedDevices reads the locked counts.
            RuntimeInfo.UpdateRuntimeInfo(ref _gdbDeviceLink, _alFramework);
            // The result is ignored here, so a license shortfall does not stop the connection; it
            // only shows the license error dialogue.
            LicenseChecker.CheckLicenses(_subSystemConfig, _modules, _camObjectRepository, RuntimeInfo.LicenseStore, _licenseErrorDialogueService, LAN.BELOW_LICENSES_REQURIED_ON_TARGET, false, 0);
            warnLockedDevices(true, true);
        }

        public void OnDisconnected()
        {
            // The null check covers a disconnect when no link was ever assigned.
            _gdbDeviceLink?.Close();
        }

        public enuLogLevels PreDownloadHandler()
        {
            _logger.Info("PreDownloadHandler start");

            // This is the same license check as on connect, but here a failure returns
            // LEV_CRITICAL before any cam file is sent.
            var proceed = LicenseChecker.CheckLicenses(_subSystemConfig, _modules, _camObjectRepository, RuntimeInfo.LicenseStore, _licenseErrorDialogueService, LAN.BELOW_LICENSES_REQURIED_ON_TARGET, false, 0);
            if (!proceed)
            {
                KMessageBox.Show(Locator.MainWindow, LAN.DOWNLOAD_FAILED);
                return enuLogLevels.LEV_CRITICAL;
            }

            // This would access the application files again (as it should), since its files may have changed during compilation
            _logger.Info("DownloadCamTableFiles start");
            _camTableDataTransfer.DownloadCamTableFiles(ref _gdbDeviceLink);

            _logger.Info("checkLockedDevices start");
            return checkLockedDevices();
        }

        public enuLogLevels PostDownloadHandler()
        {
            return enuLogLevels.LEV_OK;
        }

        /// <summary>
        /// Builds an axis line and an IO line from the locked counts. For a count of 4 the range
        /// text gets 3, a count of 1 gives the index 0 text, and 0 adds nothing. The optional
        /// prefix goes on its own line above the message.
        /// </summary>
        private void warnLockedDevices(bool warnLockedAxes, bool warnLockedIoModules, string prefixSentence = null)
        {
            string message = "";
            if (warnLockedAxes)
            {
                if (RuntimeInfo.LockedAxesCount > 1)
                {
                    message += string.Format(LAN.AXIS_INDEX_RANGE_LOCKED, RuntimeInfo.LockedAxesCount - 1);
                }
                else if (RuntimeInfo.LockedAxesCount == 1)
                {
                    message += string.Format(LAN.AXIS_INDEX_0_LOCKED);
                }
            }

            if (warnLockedIoModules)
            {
                // The separator is added only when an axis text already exists.
                if (!string.IsNullOrEmpty(message))
                {
                    message += Environment.NewLine;
                }
                if (RuntimeInfo.LockedIoModulesCount > 1)
                {
                    message += string.Format(LAN.IO_INDEX_RANGE_LOCKED, RuntimeInfo.LockedIoModulesCount - 1);
                }
                else if (RuntimeInfo.LockedIoModulesCount == 1)
                {
                    message += string.Format(LAN.IO_INDEX_0_LOCKED);
                }
            }

            // If neither category produced text, no box is shown.
            if (!string.IsNullOrEmpty(message))
            {
                KMessageBox.Show(
                    Locator.MainWindow,
                    prefixSentence == null ? message : prefixSentence + Environment.NewLine + message);
            }
        }

        private enuLogLevels checkLockedDevices()
        {
            // Dispaly warning if any controller axis index out of available range 
            var axisChecker1 = _modules.Axes.Any(a => a.Index <= RuntimeInfo.LockedAxesCount - 1);

            // Dispaly warning if any io device index out of available range 
            var ioChecker1 = _modules.IoModules.Any(a => a.Index <= RuntimeInfo.LockedIoModulesCount - 1);

            var r = axisChecker1 || ioChecker1;

            if (r)
            {
                // Only the categories that matched are listed, with DOWNLOAD_FAILED as the prefix,
                // and the download is refused.
                warnLockedDevices(axisChecker1, ioChecker1, LAN.DOWNLOAD_FAILED);
                return enuLogLevels.LEV_CRITICAL;
            }

            return enuLogLevels.LEV_OK;
        }
    }
}
