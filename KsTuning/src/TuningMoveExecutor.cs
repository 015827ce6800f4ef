/*
 * Runs one tuning move as a toggle: calling Execute while idle starts the move, and calling it
 * while running cancels it. Starting sets IsRunning, replaces the cancellation source and expands
 * the configured section. It then asks to switch control mode, downloads settings if needed and
 * powers the axis before awaiting the move with the token. A declined mode switch or any exception
 * clears IsRunning; exceptions are also shown in a message box and logged.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace KsTuning
{
	/// <summary>
	/// Responsible for connecting an executable tune to execution UI.
	/// </summary>
	public class TuningMoveExecutor : PropertyChangedBase, ITuningMoveExecutor
	{
		private readonly IAxisModel _axis;
		private readonly IWindow _mainWindow;
		private readonly IAxisDownloader _axisDownloader;
		private readonly IAskForDownloadForActionService _askForDownloadForActionService;
		private readonly IControlModeSwitcher _controlModeSwitcher;
		private readonly IExpanderVM _expanderViewModel;
		private readonly ITuningMove _tuningMove;
		private readonly McControlMode _controlMode;
		private readonly string _expandSectionName;
		/// <summary>
		/// Passed by ref to AxisDownloader.AskForDownload, so a value it records persists across
		/// later runs of this executor.
		/// </summary>
		private bool? _isAutoDownloadEnabled;

		public TuningMoveExecutor(ITuningMove tuningMove, IExpanderVM expanderViewModel,
			McControlMode controlMode, string expandSectionName, IAxisModel axis, IWindow mainWindow, IAxisDownloader axisDownloader,
			IAskForDownloadForActionService askForDownloadForActionService, IControlModeSwitcher controlModeSwitcher)
		{
			_tuningMove = tuningMove;
			_axis = axis;
			_mainWindow = mainWindow;
			_expanderViewModel = expanderViewModel;
			_axisDownloader = axisDownloader;
			_askForDownloadForActionService = askForDownloadForActionService;
			_controlModeSwitcher = controlModeSwitcher;
			_controlMode = controlMode;
			_expandSectionName = expandSectionName;
		}

		public bool IsRunning
		{
			get => _isRunning;
			private set
			{
				if (_isRunning == value)
					return;
				_isRunning = value;
				RaisePropertyChanged(nameof(IsRunning));
			}
		}
		private bool _isRunning = false;

		public CancellationTokenSource CancelSource
		{
			get => _cancelSource;
			private set
			{
				if (Equals(_cancelSource, value))
					return;
				_cancelSource = value;
				RaisePropertyChanged(nameof(CancelSource));
			}
		}
		/// <summary>
		/// Starts non-null so CancelSource is usable before the first run; each start replaces it.
		/// </summary>
		private CancellationTokenSource _cancelSource = new CancellationTokenSource();



		public async Task Execute()
		{
			try
			{
				// The cancel path leaves IsRunning set; the Execute call still awaiting Move
				// clears it when the move ends or throws.
				if (IsRunning)// So cancel the tune if it is running
				{
					_logger.Info("Canceling tuning move");
					CancelSource.Cancel();
					await UiHelper.DisableHitTestAfterStopClicked(_mainWindow);
					return; // so return after canceling
				}

				IsRunning = true; // stop button needs to be enabled
				// A fresh source per run is needed because a cancelled source stays cancelled and
				// would abort the next move immediately.
				CancelSource = new CancellationTokenSource();

				_expanderViewModel.SetCurrentExpanded(_expandSectionName);

				// A false result means the user declined the mode switch, so the move is never
				// started.
				if (!await ConfigureModeAndDownload(_controlMode))
				{
					IsRunning = false;
					return; // when change of mode is not confirmed
				}
				await _tuningMove.Move(CancelSource.Token);
				IsRunning = false;
			}
			catch (Exception ex)
			{
				// Clearing IsRunning here lets the next Execute start a new move instead of taking
				// the cancel path.
				IsRunning = false;
				KMessageBox.Show(Locator.MainWindow, LAN.ACTION_FAILED + " " + ex.Message);
				_logger.Error(ex.ToString());
			}
		}

		private async Task<bool> ConfigureModeAndDownload(McControlMode mode)
		{
			if (!await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(_axis, mode))
				return false;
			// The && short-circuits, so the user is asked about downloading only when the axis
			// settings differ.
			if (_axisDownloader.IsDiff && AxisDownloader.AskForDownload(ref _isAutoDownloadEnabled, _askForDownloadForActionService))
				await _axisDownloader.DownloadSettings(DialogueOption.PopupErrors);

			await _axis.PowerAsyncWithHitTestDisabled(true, true, true, _mainWindow);
			return true;
		}

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
