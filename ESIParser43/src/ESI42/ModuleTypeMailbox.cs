/*
 * Wraps the mailbox section of a module, holding a list of ModuleMailboxCoE blocks, and raises
 * PropertyChanged when that list is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class ModuleTypeMailbox : System.ComponentModel.INotifyPropertyChanged
	{
		private ObservableCollection<ModuleMailboxCoE> _coE;

		/// <summary>
		/// Items serialize as repeated CoE elements under the mailbox; the list is null until
		/// assigned, and reassigning the same list raises nothing.
		/// </summary>
		[XmlElement(IsNullable = true)]
        public ObservableCollection<ModuleMailboxCoE> CoE {
            get {
				return this._coE;
            }
            set {
				if (object.Equals(this._coE, value)) {
					return;
				}
				this._coE = value;
                this.OnNotifyPropertyChanged("CoE");	
            }
        }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
