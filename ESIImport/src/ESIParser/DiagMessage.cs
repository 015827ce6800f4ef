/*
 * Bindable record of one diagnostic message: several texts, a numeric id, a flags value and a
 * collection of CauseRemedy items, with each property raising PropertyChanged when set. None of
 * its properties carry XML attributes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
	[System.Serializable]
	public class DiagMessage : INotifyPropertyChanged
	{
		/// <summary>
		/// Starts null and nothing here creates it, so callers must assign a collection before
		/// adding items.
		/// </summary>
		private ObservableCollection<CauseRemedy> _causeRemedy;
		private string _description;
		private DiagMessageFlags _flags;
		private string _hint;
		private string _info;
		private string _messageText;
		private uint _textId;

		/// <summary>
		/// Only replacing the whole collection raises PropertyChanged here. Adding or removing
		/// items is reported through the collection's own CollectionChanged event instead.
		/// </summary>
		public ObservableCollection<CauseRemedy> CauseRemedy
		{
			get
			{
				return _causeRemedy;
			}
			set
			{
				_causeRemedy = value;
				OnNotifyPropertyChanged();
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
				OnNotifyPropertyChanged();
			}
		}

		public DiagMessageFlags Flags
		{
			get
			{
				return _flags;
			}
			set
			{
				_flags = value;
				OnNotifyPropertyChanged();
			}
		}

		public string Hint
		{
			get
			{
				return _hint;
			}
			set
			{
				_hint = value;
				OnNotifyPropertyChanged();
			}
		}

		public string Info
		{
			get
			{
				return _info;
			}
			set
			{
				_info = value;
				OnNotifyPropertyChanged();
			}
		}

		public string MessageText
		{
			get
			{
				return _messageText;
			}
			set
			{
				_messageText = value;
				OnNotifyPropertyChanged();
			}
		}

		public uint TextId
		{
			get
			{
				return _textId;
			}
			set
			{
				_textId = value;
				OnNotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
