/*
 * Wraps an injected IControlStatus to expose one axis's live actual values and its target values,
 * and re-raises the status object's change events under this model's property names. Inject must
 * run before any property is read, because every getter reads the injected status object.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore {
	public class AxisLiveModel : PropertyChangedBase, IAxisLive {
		/// <summary>
		/// Unsubscribes from the previous status object before subscribing to the new one, so a
		/// re-injected model raises events only for the current source. A null argument throws when
		/// the handler is attached.
		/// </summary>
		public void Inject(IControlStatus motionStatus) {
			if (_motionStatus != null) {
				_motionStatus.PropertyChanged -= motionStatusPropertyChanged;
			}
			_motionStatus = motionStatus;
			_motionStatus.PropertyChanged += motionStatusPropertyChanged;
		}

		private void motionStatusPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Maps the status names SetPosition, SetVelocity and SetTorque to TargetPosition,
			// TargetVelocity and TargetTorque. FollowingError and any other name, such as
			// "ActualPosition", are forwarded unchanged.
			switch (e.PropertyName) {
				case "SetPosition":
					RaisePropertyChanged("TargetPosition"); break;
				case "SetVelocity":
					RaisePropertyChanged("TargetVelocity"); break;
				case "SetTorque":
					RaisePropertyChanged("TargetTorque"); break;
				case "FollowingError":
					RaisePropertyChanged("FollowingError"); break;
				default:
					RaisePropertyChanged(e.PropertyName); break;
			}
		}

		public double ActualPosition {
			get { return _motionStatus.ActualPosition; }
		}

		public double ActualTorque {
			get { return _motionStatus.ActualTorque; }
		}

		public double ActualVelocity {
			get { return _motionStatus.ActualVelocity; }
		}

		public double TargetPosition {
			get { return _motionStatus.SetPosition; }
			set {
				// An unchanged value causes neither a write nor an event. If the status object
				// raises SetPosition for this write, the handler raises TargetPosition a second
				// time.
				if (TargetPosition == value) return;
				_motionStatus.SetPosition = value;
				RaisePropertyChanged("TargetPosition");
			}
		}

		public double TargetTorque {
			get { return _motionStatus.SetTorque; }
			set {
				if (TargetTorque == value) return;
				_motionStatus.SetTorque = value;
				RaisePropertyChanged("TargetTorque");

			}
		}

		public double TargetVelocity { 
			get { return _motionStatus.SetVelocity; }
			set {
				if (TargetVelocity == value) return;
				_motionStatus.SetVelocity = value;
				RaisePropertyChanged("TargetVelocity");
			}
		}

		public double FollowingError {
			get { return _motionStatus.FollowingError; }
		}

		private IControlStatus _motionStatus;
	}
}
