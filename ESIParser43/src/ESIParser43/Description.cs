/*
 * Holds the three top-level parts of a description file and raises PropertyChanged, named through
 * CallerMemberName, when one of them is replaced. Edits made inside a held Devices, Groups or
 * Modules object never raise this object's event.
 */
using System;
using System.Runtime.CompilerServices;
namespace ESIParser
{
	/// <summary>
	/// Groups the devices, groups and modules of a description file. Each setter notifies only when
	/// Equals reports a different object.
	/// </summary>
	[Serializable]
	public class Description :
		System.ComponentModel.INotifyPropertyChanged
	{
		public Devices Devices
		{
			get { return _devices; }
			set
			{
				// Assigning null over null returns here, so a cleared part is not reported a
				// second time.
				if(Equals(_devices, value)) return;

				_devices = value;

				OnNotifyPropertyChanged();
			}
		}

		public Groups Groups
		{
			get { return _groups; }
			set
			{
				if(Equals(_groups, value)) return;

				_groups = value;

				OnNotifyPropertyChanged();
			}
		}

		public Modules Modules
		{
			get { return _modules; }
			set
			{
				if(Equals(_modules, value)) return;

				_modules = value;

				OnNotifyPropertyChanged();
			}
		}

		private Devices _devices;
		private Groups _groups;
		private Modules _modules;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The null-conditional call skips raising when no handler is attached, and being virtual
		/// lets a subclass add work to each change.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
