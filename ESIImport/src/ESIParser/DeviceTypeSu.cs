/*
 * Bindable holder for a few boolean XML attribute flags plus one string, using the same
 * store-then-notify setter pattern as the other data classes here.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
	[System.Serializable]
	public class DeviceTypeSu : INotifyPropertyChanged
	{
		/// <summary>
		/// All four booleans stay false when their attribute is missing from the XML, and the
		/// string stays null.
		/// </summary>
		private string _su;
		private bool _dependOnInputState;
		private bool _frameRepeatSupport;
		private bool _separateFrame;
		private bool _separateSu;

		[XmlAttribute]
		public bool DependOnInputState
		{
			get
			{
				return _dependOnInputState;
			}
			set
			{
				_dependOnInputState = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool FrameRepeatSupport
		{
			get
			{
				return _frameRepeatSupport;
			}
			set
			{
				_frameRepeatSupport = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool SeparateFrame
		{
			get
			{
				return _separateFrame;
			}
			set
			{
				_separateFrame = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public bool SeparateSu
		{
			get
			{
				return _separateSu;
			}
			set
			{
				_separateSu = value;
				OnNotifyPropertyChanged();
			}
		}

		public string Su
		{
			get
			{
				return _su;
			}
			set
			{
				_su = value;
				OnNotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged with the calling setter's name, which the compiler supplies. It
		/// does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
