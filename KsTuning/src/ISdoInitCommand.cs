/*
 * Describes one editable SDO initialization command. It holds an object index and a subindex, each
 * paired with its raw input text, plus a data type, string encoding and display format with their
 * binding items, and an initial value. Implementers can also read the current value, write a
 * value, execute the command and clone themselves, while IEditableObject adds begin, cancel and
 * end edit.
 */
using RennoLix.KINGSTAR.AppCore;
using System.ComponentModel;
using System.Threading.Tasks;

namespace KsTuning
{
	public interface ISdoInitCommand : IEditableObject
	{
		string Title { get; set; }
		int GetCommandIndex();
		bool IsLastCommand { get; }

		ushort ObjectIndex { get; set; }
		string ObjectIndexInput { get; set; }

		byte SubIndex { get; set; }
		string SubIndexInput { get; set; }

		SdoDataType Type { get; set; }
		BindingItem TypeBindingItem { get; set; }
		bool IsStringTypeSelected { get; }
		string TypeDisplayText { get; }
		string TypeDisplayToolTip { get; }

		SdoStringEncoding Encoding { get; set; }
		BindingItem EncodingBindingItem { get; set; }
		bool IsOnline { get; }

		SdoDataFormat Format { get; set; }
		BindingItem FormatBindingItem { get; set; }
		bool IsUserAllowedToChangeDataFormat { get; }

		string InitialValue { get; set; }

		string CurrentValue { get; }
		bool IsCurrentValueReadFailed { get; }

		Task<bool> UpdateCurrentValue();

		string WriteValue { get; set; }
		Task Write();

		Task Execute();

		ISdoInitCommand MakeCopy();
	}
}
