namespace KsTuning
{
	/// <summary>
	/// Encoding for reading or writing a text-format variable.
	/// </summary>
	public enum SdoStringEncoding
	{
		/// <summary>
		/// Code page : 20127
		/// </summary>
		ASCII,

		/// <summary>
		/// Code page : 65001
		/// </summary>
		UTF8,

		/// <summary>
		/// Code page : 1200
		/// </summary>
		UTF16,

		/// <summary>
		/// Code page : 1201
		/// </summary>
		UTF16_BigEndian,

		/// <summary>
		/// Code page : 28591
		/// </summary>
		ISO_8859_1
	}
}
