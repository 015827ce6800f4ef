/*
 * Holds the list of module descriptions, each a KSModuleType, and notifies when the list reference
 * is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42 {
	[Serializable]
	public class Modules : System.ComponentModel.INotifyPropertyChanged
	{
		private ObservableCollection<KSModuleType> _module;

		/// <summary>
		/// Each entry becomes its own Module element directly inside this one; the list stays null
		/// until set, and adding or removing entries raises nothing because only reassignment is
		/// checked.
		/// </summary>
		[XmlElement(IsNullable = true)]
        public ObservableCollection<KSModuleType> Module {
            get {
				return this._module;
            }
            set {
				if (object.Equals(this._module, value)) {
					return;
				}
				this._module = value;
                this.OnNotifyPropertyChanged("Module");	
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
