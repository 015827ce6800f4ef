using System;
using System.Text.RegularExpressions;

namespace RennoLix.KINGSTAR.Base.Class
{
	/// <summary>
	/// A state change an EtherCAT slave controller refused, told by its AL status code (EscError).
	/// </summary>
	[Serializable]
	public class EscException : Exception
	{
		/// <summary>
		/// The code's name spelled out, e.g. errEscInvalidStateChange gives "Invalid state change";
		/// a value outside EscError is shown as hex.
		/// </summary>
		public static string GetMessage(EscError code)
		{
			string name = code.ToString();
			if (!name.StartsWith("errEsc"))
				return "Unknown Error code: " + code.ToString("X");
			string words = Regex.Replace(name.Substring(6), "(?<=[a-z0-9])(?=[A-Z])", " ");
			return words.Substring(0, 1) + words.Substring(1).ToLowerInvariant();
		}
	}
}
