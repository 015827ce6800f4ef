/*
 * Keeps three integer settings, Alignment, TxPdo and RxPdo, with change notification. Unlike its
 * neighbours it has no XML attributes, so XmlSerializer writes each setting as a child element.
 * All three start at -1 rather than 0.
 */
using System;

namespace ESI42 {
	[Serializable]
	public class ModulePdoGroup : System.ComponentModel.INotifyPropertyChanged
	{
        public int Alignment {
            get {
				return this._alignment;
            }
            set {
				// The same early-exit check guards each of the three setters, so assigning the
				// value already stored raises nothing.
				if (this._alignment == value) {
					return;
				}
				this._alignment = value;
                this.OnNotifyPropertyChanged("Alignment");	
            }
        }

        public int TxPdo {
            get {
				return this._txPdo;
            }
            set {
				if (this._txPdo == value) {
					return;
				}
				this._txPdo = value;
                this.OnNotifyPropertyChanged("TxPdo");	
            }
        }

        public int RxPdo {
            get {
				return this._rxPdo;
            }
            set {
				if (this._rxPdo == value) {
					return;
				}
				this._rxPdo = value;
                this.OnNotifyPropertyChanged("RxPdo");	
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
		/// <summary>
		/// Field initializers run before any constructor body wherever they sit, so every new
		/// instance starts at -1, and a stored 0 can be told apart from a value never set.
		/// </summary>
		private Int32 _alignment = -1;
		private Int32 _txPdo = -1;
		private Int32 _rxPdo = -1;
	}
}
