/*
 * Drives the main diagnostic window. It repeatedly initializes the API, then polls subsystem
 * diagnostics until cancelled, pushes each snapshot to the UI manager, and shows a background
 * message whenever there is nothing to display. Any failure in polling clears the UI and ends the
 * inner loop. The outer loop then re-initializes and starts polling again, unless cancellation was
 * requested. The reset button is enabled only in the OP state and only while no reset is in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;

namespace DiagnosticTool
{
    public class MainWindowVM : PropertyChangedBase, IMainWindowVM
    {
        /// <summary>
        /// Null means retry forever. A value n stops the outer loop after n+1 polling attempts. For
        /// example, 2 gives runs at retryCount 0, 1 and 2, and breaks on the third.
        /// </summary>
        public int? MAX_RETRY_COUNT_FOR_UNIT_TEST;

        private readonly int _kingStarInstance;
        private readonly int _diagnosticDataPollingIntervalInMs;
        private readonly IKSApi _ksApi;

        private bool _isResetting;
        private bool _isResetAllowed;
        private string _backgroundMessage = LAN.START_ECAT_TO_SHOW_DEVICES;

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MainWindowVM(int kingStarInstance, int diagnosticDataPollingIntervalInMs, IKSApi ksApi, IUIManager uiManager, INotifyAppShutdown notifyAppShutdown)
        {
            _kingStarInstance = kingStarInstance;
            _diagnosticDataPollingIntervalInMs = diagnosticDataPollingIntervalInMs;
            _ksApi = ksApi;
            UIManager = uiManager;
            NotifyAppShutdown = notifyAppShutdown;
        }

        public IUIManager UIManager { get; }

        bool IsResetting
        {
            get => _isResetting;
            set
            {
                if(_isResetting == value)
                {
                    return;
                }

                _isResetting = value;
                RaisePropertyChanged(nameof(IsResetEnabled));
                RaisePropertyChanged(nameof(IsResetting));
            }
        }

        bool IsResetAllowed
        {
            get => _isResetAllowed;
            set
            {
                if(_isResetAllowed == value)
                {
                    return;
                }

                _isResetAllowed = value;
                RaisePropertyChanged(nameof(IsResetEnabled));
                RaisePropertyChanged(nameof(ResetButtonToolTip));
                RaisePropertyChanged(nameof(IsResetAllowed));
            }
        }

        /// <summary>
        /// Both inputs raise IsResetEnabled from their setters, so the binding stays current when
        /// either one changes.
        /// </summary>
        public bool IsResetEnabled => !IsResetting && IsResetAllowed;

        public string ResetButtonToolTip => IsResetAllowed ? LAN.RESET_ERRORS : LAN.RESET_AVAILABLE_IN_OP;

        public string BackgroundMessage
        {
            get => _backgroundMessage;
            private set
            {
                if (string.Equals(_backgroundMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _backgroundMessage = value;
                RaisePropertyChanged(nameof(BackgroundMessage));
            }
        }

        public string WindowTitle => GetTitle(_kingStarInstance);

        public static string GetTitle(int _kingStarInstance)
        {
            var title = LAN.DIAGNOSTIC_TOOL;
            // Instance 0 keeps the plain title. Instance 2 gives "2 {DIAGNOSTIC_TOOL}
            // ({MASTER_INSTANCE} 2)".
            if (_kingStarInstance != 0)
            {
                title = $"{_kingStarInstance} {title} ({LAN.MASTER_INSTANCE} {_kingStarInstance})";
            }
            return title;
        }


        public async Task StartGettingDiagnosticData(CancellationToken cancellationToken)
        {
            int retryCount = 0;
            while (true)
            {
                // The blocking initialization runs on its own thread. The Join is awaited inside
                // Task.Run, so the caller's thread is not blocked while waiting for the subsystem.
                Thread t = new Thread(() => {
                    _ksApi.WaitForSubsystemCreatedThenInitializeApi();
                });
                t.Start();

                await Task.Run(() => {
                    t.Join();
                });
                var r = await Task.Run(async () =>
                {
                    return await RunGetDiagnosticDataLoop(cancellationToken);
                });

                // Only a cancel ends the outer loop. An Error result falls through, and the API is
                // initialized again.
                if (r == LoopExitReason.Cancel)
                    break;

                //If MAX_RETRY_COUNT_FOR_UNIT_TEST is set, stop retrying to finish the unit test.
                if (MAX_RETRY_COUNT_FOR_UNIT_TEST != null && retryCount == MAX_RETRY_COUNT_FOR_UNIT_TEST)
                    break;

                retryCount++;
            }

        }

        private enum LoopExitReason
        {
            Error,
            Cancel,
        }



        /// <summary>
        /// Returns Error for any failure, so the caller can restart. It returns Cancel when the
        /// token was signalled, including when a failure coincides with cancellation.
        /// </summary>
        private async Task<LoopExitReason> RunGetDiagnosticDataLoop(CancellationToken cancellationToken)
        {
            try
            {
                do
                {
                    SubsystemDiagnostics2 diagnostic = await _ksApi.GetDiagnosticData();
                    diagnostic.Slaves = GetReorderedSlaves(diagnostic.Slaves);

                    // An offline or unknown subsystem is not an error. The UI is cleared, and
                    // polling continues at the normal interval.
                    if (diagnostic.SubsystemState.IsOfflineOrUnknown())
                    {
                        ErrorHandling(LAN.START_ECAT_TO_SHOW_DEVICES);
                    }
                    else
                    {
                        // This is thrown into the general catch below, which shows the message,
                        // clears the UI and returns Error, so the caller re-initializes.
                        if (diagnostic.Slaves.IsEmpty())
                            throw new Exception("No slave found");

                        await UIManager.UpdateUI(diagnostic);

                        IsResetAllowed = diagnostic.SubsystemState == EthercatState.ecatOP;
                        BackgroundMessage = "";
                    }

                    // Cancellation during the delay throws OperationCanceledException, which
                    // returns Cancel through the first catch.
                    await Task.Delay(_diagnosticDataPollingIntervalInMs, cancellationToken);
                } while (!cancellationToken.IsCancellationRequested);

                return LoopExitReason.Cancel;
            }
            catch(OperationCanceledException)
            {
                _logger.Info("Diagnostic data retrieval was cancelled.");
                return LoopExitReason.Cancel;
            }
            catch (KsException ksException)
            {
                _logger.Error(ksException);
                // A missing device produces the same "start EtherCAT" prompt as an offline
                // subsystem, rather than an error text.
                ErrorHandling(ksException.Error == ErrorCode.Slave_DeviceNotAvailable
                    ? LAN.START_ECAT_TO_SHOW_DEVICES
                    : string.Format(LAN.ERROR_SEMICOLON, ksException.Error.ToTranslation()));
                return cancellationToken.IsCancellationRequested ? LoopExitReason.Cancel : LoopExitReason.Error;
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                ErrorHandling(string.Format(LAN.ERROR_SEMICOLON, ex.Message));
                return cancellationToken.IsCancellationRequested ? LoopExitReason.Cancel : LoopExitReason.Error;
            }
        }


        /// <summary>
        /// Rotates the array so that it starts at the first slave whose PortAddress[0] is 0,
        /// keeping order within each part. For example, values [5,0,7] give SkipWhile [0,7] plus
        /// TakeWhile [5], which is [0,7,5]. If no slave has 0, SkipWhile yields nothing and
        /// TakeWhile yields all, so the order is unchanged. Null or empty input is returned as is.
        /// </summary>
        static SlaveDiagnostics2[] GetReorderedSlaves(SlaveDiagnostics2[] slaves)
        {
            if (slaves == null || slaves.IsEmpty())
                return slaves;

            if (slaves.First().PortAddress[0] == 0)
                return slaves;

            List<SlaveDiagnostics2> newList = slaves.SkipWhile(a => a.PortAddress[0] != 0).ToList();
            newList.AddRange(slaves.TakeWhile(a => a.PortAddress[0] != 0));
            return newList.ToArray();
        }

        /// <summary>
        /// Disabling reset, clearing the UI and setting the message together form the single
        /// "nothing to show" state used by every failure path.
        /// </summary>
        void ErrorHandling(string errorMessage)
        {
            IsResetAllowed = false;
            UIManager.ClearUI();
            BackgroundMessage = errorMessage;
        }


        /// <summary>
        /// IsResetting disables the button for the duration; if ResetErrors throws, the error is
        /// logged and the button is enabled again.
        /// </summary>
        public async Task ResetErrors()
        {
            IsResetting = true;
            try
            {
                await _ksApi.ResetErrors();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                IsResetting = false;
            }
        }

        /// <summary>
        /// Fetches one snapshot directly. Unlike the polling loop, it does not reorder the slaves
        /// or update the UI.
        /// </summary>
        public async Task<SubsystemDiagnostics2> StartGettingDiagnosticData()
        {
            return await _ksApi.GetDiagnosticData();
        }

        public INotifyAppShutdown NotifyAppShutdown { get; }
    }
}
