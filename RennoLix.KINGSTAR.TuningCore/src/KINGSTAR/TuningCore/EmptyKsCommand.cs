/*
 * An IKsCommand that performs no action. Its status flags are plain settable properties that raise
 * a change event only when the value changes. Abort does nothing. Both WaitAsync overloads set
 * Done and return an already completed task, so awaiting callers continue immediately.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore {
	public class EmptyKsCommand : PropertyChangedBase, IKsCommand {
		public bool Done {
			get { return _done; }
			set {
				if (_done == value) return;
				_done = value;
				RaisePropertyChanged("Done");
			}
		}

		public bool InSync {
			get { return _inSync; }
			set {
				if (_inSync == value) return;
				_inSync = value;
				RaisePropertyChanged("InSync");
			}
		}

		public bool InVelocity {
			get { return inVelocity; }
			set {
				if (inVelocity == value) return;
				inVelocity = value;
				RaisePropertyChanged("InVelocity");
			}
		}

		public bool Busy {
			get { return _busy; }
			set {
				if (_busy == value) return;
				_busy = value;
				RaisePropertyChanged("Busy");
			}
		}

		public bool Active {
			get { return _active; }
			set {
				if (_active == value) return;
				_active = value;
				RaisePropertyChanged("Active");
			}
		}

		public bool CommandAborted {
			get { return _commandAborted; }
			set {
				if (_commandAborted == value) return;
				_commandAborted = value;
				RaisePropertyChanged("CommandAborted");
			}
		}

		public bool Error {
			get { return _error; }
			set {
				if (_error == value) return;
				_error = value;
				RaisePropertyChanged("Error");
			}
		}

		public KsError ErrorId {
			get { return _errorId; }
			set {
				if (_errorId == value) return;
				_errorId = value;
				RaisePropertyChanged("ErrorId");
			}
		}

		/// <summary>
		/// Leaves every flag unchanged, CommandAborted included.
		/// </summary>
		public void Abort() {
		}

		/// <summary>
		/// The timeout and abortOnTimeout arguments are ignored. The first call raises Done. A
		/// later call raises nothing, because the value is already true.
		/// </summary>
		public Task WaitAsync(int timeout, bool abortOnTimeout) {
			Done = true;
			return Task.CompletedTask;
		}

		public Task WaitAsync() {
			Done = true;
			return Task.CompletedTask;
		}

		private bool _done;
		private bool _inSync;
		private bool inVelocity;
		private bool _busy;
		private bool _active;
		private bool _commandAborted;
		private bool _error;
		private KsError _errorId;
	}
}
