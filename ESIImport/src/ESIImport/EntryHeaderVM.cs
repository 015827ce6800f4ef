/*
 * Holds the enabled and checked flags for one entry's header, and raises a change notification
 * only when a flag actually changes value.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport {
	public class EntryHeaderVM : PropertyChangedBase, IEntryDisplayInfoProvider {
		public EntryHeaderVM(EntryDisplayInfo info) {
			Info = info;
		}
		public EntryDisplayInfo Info { get; }

		private bool isEnabled;
		public bool IsEnabled {
			get { return isEnabled; }
			set {
				// Returning early on an unchanged value keeps repeated UI writes from raising
				// extra notifications.
				if(isEnabled == value) return;
				isEnabled = value;
				RaisePropertyChanged(nameof(IsEnabled));
			}
		}

		private bool isChecked;
		public bool IsChecked {
			get { return isChecked; }
			set {
				if(isChecked == value) return;
				isChecked = value;
				RaisePropertyChanged(nameof(IsChecked));
			}
		}
	}
}
