using KsLanguage;

using La = KsLanguage.LAN;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	/// <summary>
	/// Used to display the Standard Message log in the UI
	/// </summary>
	public class StdViewVM : LogViewVM
	{
		#region Constructor
		/// <summary>
		/// Instantiates a new instance of this class
		/// </summary>
		/// <param name="standardErrorCounter"></param>
		/// <param name="standardUiEntries"></param>
		/// <param name="type"></param>
		/// <param name="logViewManager"></param>
		/// <param name="uiEntries"></param>
		/// <param name="logState"></param>
		/// <param name="filterDialogueVM"></param>
		/// <param name="bufferErrorCounters"></param>
		/// <param name="settingsManager"></param>
		public StdViewVM(StdErrorCounter standardErrorCounter, StandardUiEntries standardUiEntries, LogType type, ILogViewManager logViewManager, IUiEntries uiEntries, ILogState logState, IFilterDialogueVM filterDialogueVM, BufferErrorCounters bufferErrorCounters, AppCore.ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
            : base(type, logViewManager, uiEntries, logState, filterDialogueVM, bufferErrorCounters, settingsManager)
		{
			// The same counter instance is passed to the tooltip VM, so both show the same counts.
			StdErrorCounter = standardErrorCounter;
			ErrorCounterTooltipVM = new ErrorCounterTooltipVM(standardErrorCounter, standardUiEntries);
		}
		#endregion

		/// <summary>
		/// Gets the <see cref="StdErrorCounter"/> for this log view instance
		/// </summary>
		public StdErrorCounter StdErrorCounter { get; }

		/// <summary>
		/// Gets the <see cref="ErrorCounterTooltipVM"/> for this log view instance
		/// </summary>
		public ErrorCounterTooltipVM ErrorCounterTooltipVM { get; }

		/// <summary>
		/// The base messages are cleared first, then the error counter is reset, so the count
		/// matches the emptied log.
		/// </summary>
		protected override void ClearMessages()
		{
			base.ClearMessages();
			StdErrorCounter.Clear();
		}
	}

	/// <summary>
	/// Used to display the Trace Message log in the UI
	/// </summary>
	public class TraceViewVM : LogViewVM
	{
		private string _middleMessage;

		#region Constructor
		/// <summary>
		/// Instantiates a new instance of this class
		/// </summary>
		/// <param name="type"></param>
		/// <param name="logViewManager"></param>
		/// <param name="uiEntries"></param>
		/// <param name="logState"></param>
		/// <param name="filterDialogueVM"></param>
		/// <param name="bufferErrorCounters"></param>
		/// <param name="settingsManager"></param>
		public TraceViewVM(LogType type, ILogViewManager logViewManager, IUiEntries uiEntries, ILogState logState, IFilterDialogueVM filterDialogueVM, BufferErrorCounters bufferErrorCounters, AppCore.ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
            : base(type, logViewManager, uiEntries, logState, filterDialogueVM, bufferErrorCounters, settingsManager)
		{
			// Any property change on logState recomputes the message, not only a change to
			// IsLoggingMsg; the setter drops unchanged values.
			logState.PropertyChanged += (s, e) =>
				MiddleMessage = logState.IsLoggingMsg
					? La.CLICK_THE_REFRESH_BUTTON_TO_VIEW_THE_LATEST_LOGS
					: "";
		}
		#endregion

		/// <summary>
		/// Gets a string to display in the middle of the console when a console attached to a log file is in reading mode
		/// </summary>
		public string MiddleMessage
		{
			get => _middleMessage;
			private set
			{
				// string.Equals treats null and "" as different, so the first change to "" still
				// raises a notification.
				if (string.Equals(_middleMessage, value)) return;
				_middleMessage = value;
				RaisePropertyChanged(nameof(MiddleMessage));
			}
		}
	}
}
