/*
 * Tracks whether compiled PLC code is on disk and combines that with the PLC run state into one
 * PlcCodeState for the view: Executing, Downloaded or NotExists. A FileSystemWatcher on the PLC
 * binary folder triggers a refresh on every change. Each refresh re-reads file presence, the
 * symbol file's write time and the project name, then recomputes PlcCodeState; a PLC state change
 * recomputes it too. The delete command asks a Yes/No question, then removes the code, its backup,
 * the symbol file and related debug, source, retain and cam files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class PlcCode : PropertyChangedBase, IPlcCode
    {
        private readonly IPlcState _plcState;
        private readonly IKMessageBoxService _kMessageBoxService;
        
        /// <summary>
        /// Kept in a field so the watcher stays referenced as long as this object lives.
        /// </summary>
        private FileSystemWatcher _watcher = null;

        private PlcCodeState _plcCodeState;
        private PlcCodeState PlcCodeState
        {
            get { return _plcCodeState; }
            set
            {
                if (_plcCodeState == value)
                    return;
                _plcCodeState = value;
                // The three boolean shortcuts are computed from this value, so each one is raised
                // when it changes.
                RaisePropertyChanged(nameof(IsPlcCodeStateDownloaded));
                RaisePropertyChanged(nameof(IsPlcCodeStateNotExists));
                RaisePropertyChanged(nameof(IsPlcCodeStateExecuting));
                RaisePropertyChanged(nameof(PlcCodeState));
            }
        }

        /// <summary>
        /// True when the code file exists, false when it does not, null when the existence check
        /// threw; only true counts as downloaded in the code below.
        /// </summary>
        private bool? _isPlcCodeDownloaded;
        private bool? IsPlcCodeDownloaded
        {
            get { return _isPlcCodeDownloaded; }
            set
            {
                if (_isPlcCodeDownloaded == value)
                    return;
                _isPlcCodeDownloaded = value;
                RaisePropertyChanged(nameof(IsPlcCodeDownloaded));
            }
        }

        private bool _isStratingOrStoppingPlc = false;
        public bool IsStartingOrStoppingPlc
        {
            get { return _isStratingOrStoppingPlc; }
            private set
            {
                if (_isStratingOrStoppingPlc == value)
                    return;
                _isStratingOrStoppingPlc = value;
                RaisePropertyChanged(nameof(IsStartingOrStoppingPlc));
            }
        }

        private string _plcCodeModifiedTime;
        public string PlcCodeModifiedTime
        {
            get { return _plcCodeModifiedTime; }
            private set
            {
                if (string.Equals(_plcCodeModifiedTime, value, StringComparison.Ordinal))
                    return;
                _plcCodeModifiedTime = value;
                RaisePropertyChanged(nameof(PlcCodeModifiedTime));
            }
        }

        private string _plcCodeProjectName;
        public string PlcCodeProjectName
        {
            get { return _plcCodeProjectName; }
            private set
            {
                if (string.Equals(_plcCodeProjectName, value, StringComparison.Ordinal))
                    return;
                _plcCodeProjectName = value;
                RaisePropertyChanged(nameof(PlcCodeProjectName));
            }
        }

        public PlcCode(IPlcState plcState, IKMessageBoxService kMessageBoxService)
        {
            // _plcState must be assigned before WatchPlcCodeFolder runs, because its first
            // UpdatePlcCodeInfo call ends in updatePlcCodeState, which reads _plcState.State.
            _plcState = plcState;
            _kMessageBoxService = kMessageBoxService;
            WatchPlcCodeFolder();
            updatePlcCodeState();

            // Any property change on the PLC state, whatever its name, recomputes the code state.
            _plcState.PropertyChanged += (s, e) =>
            {
                updatePlcCodeState();
            };
        }
        
        private void updatePlcCodeState()
        {
            // Example: PLC Started with the code file present gives Executing; Stopped with it
            // present gives Downloaded; any listed state with IsPlcCodeDownloaded false or null
            // gives NotExists.
            switch (_plcState.State)
            {
                case ToggleState.Started:
                    this.PlcCodeState = IsPlcCodeDownloaded == true ? PlcCodeState.Executing : PlcCodeState.NotExists;
                    break;
                case ToggleState.Starting:
                case ToggleState.Stopped:
                case ToggleState.Stopping:
                    this.PlcCodeState = IsPlcCodeDownloaded == true ? PlcCodeState.Downloaded : PlcCodeState.NotExists;
                    break;
                default:
                    // Values outside the four toggle states reach
                    // KDebugger.ThrowExceptionIfDebugOrUnitTest and leave PlcCodeState unchanged.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }
            // Set on every call, apart from the switch, so the busy flag follows the PLC state
            // even when PlcCodeState stays the same.
            IsStartingOrStoppingPlc = _plcState.State == ToggleState.Starting || _plcState.State == ToggleState.Stopping;

        }
        public bool IsPlcCodeStateDownloaded => PlcCodeState == PlcCodeState.Downloaded;
        public bool IsPlcCodeStateNotExists => PlcCodeState == PlcCodeState.NotExists;
        public bool IsPlcCodeStateExecuting => PlcCodeState == PlcCodeState.Executing;

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void WatchPlcCodeFolder()
        {
            // Only LastWrite and FileName changes in PLC_Bin_Dir are reported, and all four events
            // lead to the same refresh.
            _watcher = new FileSystemWatcher();
            _watcher.Path = Constants.PLC_Bin_Dir;
            _watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            // The first read happens before the handlers are attached and before
            // EnableRaisingEvents, so the properties are filled from the start.
            UpdatePlcCodeInfo();
                       

            _watcher.Changed += (s, e) =>
            {
                UpdatePlcCodeInfo();
            };

            _watcher.Created += (s, e) =>
            {
                UpdatePlcCodeInfo();
            };

            _watcher.Deleted += (s, e) =>
            {
                UpdatePlcCodeInfo();
            };

            _watcher.Renamed += (s, e) =>
            {
                UpdatePlcCodeInfo();
            };
            
            // FileSystemWatcher raises its events on thread-pool threads, so refreshes started
            // from here, and the PropertyChanged notifications they raise, arrive off the thread
            // that built this object.
            _watcher.EnableRaisingEvents = true;
        }
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private void UpdatePlcCodeInfo()
        {
            try
            {
                // A failed check is logged and stored as null, which later steps treat the same as
                // not downloaded.
                IsPlcCodeDownloaded = File.Exists(Constants.PLC_CodeFile_Path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                IsPlcCodeDownloaded = null;
            }

            try
            {
                // The time and project name come from the symbol file, not the code file; both are
                // cleared unless the code file and the symbol file both exist.
                if (IsPlcCodeDownloaded == true && File.Exists(Constants.PLC_SymbolFile_Path))
                {
                    var fi = new FileInfo(Constants.PLC_SymbolFile_Path);
                    // Formatted with DateTime.ToString, so the text follows the current culture.
                    PlcCodeModifiedTime = fi.LastWriteTime.ToString();
                    PlcCodeProjectName = GetDownloadedPlcCodeProjectName();
                }
                else
                {
                    PlcCodeModifiedTime = "";
                    PlcCodeProjectName = "";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                PlcCodeModifiedTime = "";
                PlcCodeProjectName = "";
            }

            // Ends by recomputing PlcCodeState because IsPlcCodeDownloaded may have changed.
            updatePlcCodeState();
        }
        private string GetDownloadedPlcCodeProjectName()
        {
            try
            {
                // Returns an empty string, not null, for a missing file or any exception, so
                // callers can insert the result straight into text.
                if (!File.Exists(Constants.PLC_SymbolFile_Path))
                    return "";

                int Index = 0;
                int count = 500;
                Byte[] buffer = new Byte[count];
                // FileShare.ReadWrite lets the read go ahead while another process has the file
                // open for writing.
                using (FileStream fileStream = new FileStream(Constants.PLC_SymbolFile_Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Reads at most the first 500 bytes, so the project name must appear within
                    // them.
                    fileStream.Read(buffer, Index, count);
                }
                string txt = Encoding.UTF8.GetString(buffer);
                // Takes the text after the first Name=" (6 characters) up to the next double
                // quote; for example, a header containing Name="Demo" yields Demo.
                string fromName = txt.Substring(txt.IndexOf("Name=\"") + 6);
                return fromName.Substring(0, fromName.IndexOf('"'));
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                return "";
            }
        }

        private RelayCommand _deletePlcCodeCommand;
        public RelayCommand DeletePlcCodeCommand
        {
            get
            {
                // Created on first access and reused after that.
                return _deletePlcCodeCommand ?? (_deletePlcCodeCommand = new RelayCommand(() =>
                {
                    // Nothing is deleted unless the user answers Yes; the prompt includes the
                    // project name read from the symbol file.
                    if (_kMessageBoxService.ShowDialogue(string.Format(KsLanguage.LAN.DELTE_PLC_WARNING, GetDownloadedPlcCodeProjectName()), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            if (File.Exists(Constants.PLC_CodeFile_Path))
                            {
                                File.Delete(Constants.PLC_CodeFile_Path);
                            }
                            if (File.Exists(Constants.PLC_CodeFile_bak_Path))
                            {
                                File.Delete(Constants.PLC_CodeFile_bak_Path);
                            }
                            if (File.Exists(Constants.PLC_SymbolFile_Path))
                            {
                                File.Delete(Constants.PLC_SymbolFile_Path);
                            }

                            // Only files directly in PLC_Bin_Dir are scanned; subfolders are not
                            // searched.
                            foreach (var path in Directory.GetFiles(Constants.PLC_Bin_Dir))
                            {
                                var fileName = Path.GetFileName(path);
                                // Matches, for example, PlcDebug1.bin, PlcSource.bin.bak,
                                // RetainMemoryImage.bin.0, KS_CamTablePositionFiles.txt and
                                // KS_CamPositions_[1].dat; names are compared case-sensitively.
                                if ((fileName.StartsWith("PlcDebug") && (fileName.EndsWith(".bin") || fileName.EndsWith(".bin.bak"))) ||
                                    (fileName.StartsWith("PlcSource") && (fileName.EndsWith(".bin") || fileName.EndsWith(".bin.bak"))) ||
                                    (fileName.StartsWith("RetainMemoryImage") && (fileName.Contains(".bin."))) ||
                                    (fileName.StartsWith("KS_CamTablePositionFiles.txt")) ||
                                    (fileName.StartsWith("KS_CamPositions_[") && (fileName.EndsWith("].dat"))))
                                {
                                    // Each deletion fires the watcher, which refreshes the
                                    // downloaded flag and PlcCodeState.
                                    File.Delete(path);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The first failing delete ends the whole pass; later files stay, and
                            // the error is only logged.
                            _logger.Error(ex.ToString());
                        }
                    }
                }));
            }
        }
    }
}
