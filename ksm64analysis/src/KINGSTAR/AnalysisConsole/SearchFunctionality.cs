using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using La = KsLanguage.LAN;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	/// <summary>
	/// Contains functionality for searching the displayed messages and a dropdown menu to select messages by severity level.
	/// Used for both Standard Messages and Trace Messages.
	/// </summary>
	public class SearchVM : PropertyChangedBase
	{
	    private readonly IUiEntries _uiEntries;

	    #region Constructor
	    /// <summary>
	    /// Instatiates a new instance of this class
	    /// </summary>
	    /// <param name="uiEntries"></param>
	    /// <param name="msgTypes"></param>
	    public SearchVM(IUiEntries uiEntries, IEnumerable<DbgMsgType> msgTypes)
		{
			_uiEntries = uiEntries;

            // The "All" item has a null Value, which means no filter by type. It comes first, and
            // Union drops any item equal to one already in the list.
            MessageTypeValues = new[]
            {
                new BindingItem { Text = La.ALL, Value = null }
            }
            .Union(msgTypes.Select(d => d.ToBindingItem()));
			// Both selections start at "All". SelectedMessageTypeVal and SelectedSeverityVal read
			// .Value from these selections, so they must hold an item before a search runs.
			SelectedMessageType = MessageTypeValues.First(d => d.Value == null);

			SeverityValues = new[]
            {
                new BindingItem { Text = La.ALL, Value = null }
            }.Union(Enum.GetValues(typeof(KsLogSeverity)).OfType<KsLogSeverity>().Select(d => d.ToBindingItem()));
			SelectedSeverity = SeverityValues.First(d => d.Value == null);
		}
		#endregion

		#region Run search
		private List<LogEntry> _lastSearchMatchList = new List<LogEntry>();

		/// <summary>
		/// Highlights are cleared on the previous matches before the match list is replaced;
		/// otherwise those entries would keep the old highlight. Filters apply in order: type, then
		/// severity, then text.
		/// </summary>
		public void ExecuteSearch()
		{
		    ClearSearchResultHighlight();

			// Remember search text at the time of search
			LastExecutedSearchText = SearchText;

			var matchesForMessagePackageType = SelectedMessageTypeVal == null
                ? _uiEntries.VisibleEntries
				: _uiEntries.VisibleEntries.Where(d => d.MessageType == SelectedMessageTypeVal);

			// Severity filters only when the type is dbgUser, matching IsSeveritySelectVisible.
			// With any other type, a chosen severity is ignored.
			var matchesForSeverity = SelectedMessageTypeVal == DbgMsgType.dbgUser && SelectedSeverityVal != null
			    ? matchesForMessagePackageType.Where(d => d.UserLogSeverity == SelectedSeverityVal)
			    : matchesForMessagePackageType;

		    // Null or empty search text matches every entry left after the filters; otherwise
		    // UiMessage is compared with OrdinalIgnoreCase.
		    var matches = string.IsNullOrEmpty(SearchText)
			    ? matchesForSeverity
			    : matchesForSeverity.Where(d => d.UiMessage.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
            
		    // The matches are materialised once, so the highlights and Results use the same set of
		    // entries.
		    _lastSearchMatchList = matches.ToList();

		    // The highlight uses LastExecutedSearchText, captured above, so later edits in the
		    // search box do not change it.
		    AddSearchResultHighlight();

		    Results = _lastSearchMatchList
		        .Select(d => new SearchResult(d.UiMessage, SearchText, d.UtcTime))
		        .ToList();

        	// The count is taken from Results, which has one item per matched entry.
        	ResultsSummary = string.Format(La.N_RESULTS, Results.Count);
		}
		#endregion

		#region Search text box
		/// <summary>
		/// Gets and sets the current text in the search bar.
		/// </summary>
		public string SearchText
		{
			get => _searchText;
			set
			{
				// An ordinal comparison skips the notification when the text has not changed.
				if (string.Equals(_searchText, value, StringComparison.Ordinal)) return;
				_searchText = value;
				RaisePropertyChanged(nameof(SearchText));
			}
		}
		private string _searchText;

		private string _lastExecutedSearchText;
		/// <summary>
		/// Gets the last executed search text
		/// </summary>
		public string LastExecutedSearchText
		{
			get => _lastExecutedSearchText;
			private set
			{
				if (string.Equals(_lastExecutedSearchText, value, StringComparison.Ordinal)) return;
				_lastExecutedSearchText = value;
				RaisePropertyChanged(nameof(LastExecutedSearchText));
			}
		}
		#endregion

		#region Message type dropdown
		/// <summary>
		/// This event is raised by RaiseShowLogRequested with the UTC time of a result.
		/// </summary>
		public event EventHandler<DateTime> ShowLogRequested;

		/// <summary>
		/// Gets a collection of values for message package types in a dropdown menu
		/// </summary>
		public IEnumerable<BindingItem> MessageTypeValues { get; }

		/// <summary>
		/// Gets and sets the currently selected value in the dropdown menu for message types
		/// </summary>
		public BindingItem SelectedMessageType
		{
			get => _selectedMessageType;
			set
			{
				if (Equals(_selectedMessageType, value)) return;
				_selectedMessageType = value;
				// These properties are computed from the selection, so they are raised here.
				RaisePropertyChanged(nameof(SelectedMessageTypeVal));
				RaisePropertyChanged(nameof(IsSeveritySelectVisible));
				RaisePropertyChanged(nameof(SearchTextHelp));
				RaisePropertyChanged(nameof(SelectedMessageType));
			}
		}
		private BindingItem _selectedMessageType;

		/// <summary>
		/// Gets the current value selected in the dropdown menu for message types
		/// </summary>
        private DbgMsgType? SelectedMessageTypeVal => SelectedMessageType.Value as DbgMsgType?;

        /// <summary>
        /// Gets a flag that indicates the severity dropdown menu should be shown
        /// </summary>
        public bool IsSeveritySelectVisible => SelectedMessageTypeVal == DbgMsgType.dbgUser;

        /// <summary>
        /// Gets a string to use as an example for the search bar's tooltip
        /// </summary>
		public string SearchTextHelp => IsSeveritySelectVisible ? La.SEARCH_BY_TYPE_AND_SEVERITY : La.SEARCH_BY_TYPE;
		#endregion

		#region Severity dropdown
		/// <summary>
		/// Gets a collection of values for message severity levels in a dropdown menu
		/// </summary>
		public IEnumerable<BindingItem> SeverityValues { get; }

		/// <summary>
		/// Gets and sets the currently selected value in the dropdown menu for message severity levels
		/// </summary>
		public BindingItem SelectedSeverity
		{
			get => _selectedSeverity;
			set
			{
				if (Equals(_selectedSeverity, value)) return;
				_selectedSeverity = value;
				RaisePropertyChanged(nameof(SelectedSeverityVal));
				RaisePropertyChanged(nameof(SelectedSeverity));
			}
		}
		private BindingItem _selectedSeverity;

		/// <summary>
		/// Gets the currently selected value in the dropdown menu for message severity levels
		/// </summary>
        private KsLogSeverity? SelectedSeverityVal => SelectedSeverity.Value as KsLogSeverity?;
		#endregion

		#region Result display
		private List<SearchResult> _results = new List<SearchResult>();
		/// <summary>
		/// Gets a collection of results matching the search and selection parameters presented in this viewmodel
		/// </summary>
		public List<SearchResult> Results
		{
			get => _results;
			private set
			{
				if (Equals(_results, value)) return;
				_results = value;
				RaisePropertyChanged(nameof(Results));
			}
		}

		private string _resultsSummary;
		/// <summary>
		/// Gets a string summarizing the number of results based on the last executed search
		/// </summary>
		public string ResultsSummary
		{
			get => _resultsSummary;
			private set
			{
				if (string.Equals(_resultsSummary, value, StringComparison.Ordinal)) return;
				_resultsSummary = value;
				RaisePropertyChanged(nameof(ResultsSummary));
			}
		}
		#endregion
		public void RaiseShowLogRequested(DateTime utcTime)
		{
			ShowLogRequested?.Invoke(this, utcTime);
		}

		/// <summary>
		/// This touches only the entries from the last search.
		/// </summary>
		public void ClearSearchResultHighlight()
		{
			foreach (var item in _lastSearchMatchList)
			{
				item.TextForHighlight = null;
			}
		}

		public void AddSearchResultHighlight()
		{
			foreach(var item in _lastSearchMatchList)
			{
				item.TextForHighlight = LastExecutedSearchText;
			}
		}
	}

	/// <summary>
	/// Used to display a search result
	/// </summary>
	public class SearchResult
	{
		/// <summary>
		/// Instatiates a new instance of this class
		/// </summary>
		/// <param name="message"></param>
		/// <param name="highlight"></param>
		/// <param name="utcTime"></param>
		public SearchResult(string message, string highlight, DateTime utcTime)
		{
			Message = message;
			Highlight = highlight;
			UtcTime = utcTime;
		}

		/// <summary>
		/// Gets the message that contains the search text
		/// </summary>
		public string Message { get; }

		/// <summary>
		/// Gets the text that is highlighted in the result
		/// </summary>
		public string Highlight { get; }

		public DateTime UtcTime { get; }
	}
}
