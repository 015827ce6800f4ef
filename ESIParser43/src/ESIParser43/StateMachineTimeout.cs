/*
 * Groups four integer timeouts for state machine transitions into a bindable, serializable record.
 * Every setter returns early when the value is unchanged, so listeners see only real changes. It
 * then calls OnNotifyPropertyChanged, whose CallerMemberName parameter fills in the property name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class StateMachineTimeout : System.ComponentModel.INotifyPropertyChanged
	{
		private int _backToInitTimeout = default;
		/// <remarks/>
		public int BackToInitTimeout { get => _backToInitTimeout; set { if(_backToInitTimeout == value)return; _backToInitTimeout = value; OnNotifyPropertyChanged(); } }

		private int _backToSafeopTimeout = default;
		/// <remarks/>
		public int BackToSafeopTimeout { get => _backToSafeopTimeout; set { if(_backToSafeopTimeout == value)return; _backToSafeopTimeout = value; OnNotifyPropertyChanged(); } }

		private int _preopTimeout = default;
		/// <remarks/>
		public int PreopTimeout { get => _preopTimeout; set { if(_preopTimeout == value)return; _preopTimeout = value; OnNotifyPropertyChanged(); } }

		private int _safeopOpTimout = default;
		/// <remarks/>
		public int SafeopOpTimout { get => _safeopOpTimout; set { if(_safeopOpTimout == value)return; _safeopOpTimout = value; OnNotifyPropertyChanged(); } }

		#region INotifyPropertyChanged Implementation
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="propertyName">The name.</param>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call does nothing when nobody has subscribed. It reads the
			// event field once, so a handler removed on another thread between the check and the
			// call cannot cause a null reference.
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
