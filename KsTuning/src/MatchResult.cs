namespace KsTuning
{
	/// <summary>
	/// Result of comparing.
	/// </summary>
	public enum MatchResult
	{
		/// <summary>
		/// Identical
		/// </summary>
		Identical,
		/// <summary>
		/// Not identical or not complete
		/// </summary>
		Different,
		/// <summary>
		/// No match at all
		/// </summary>
		None
	}

	/// <summary>
	/// Result of comparing length of slave list and ESI.
	/// </summary>
	public enum LengthCompareResult
	{
		/// <summary>
		/// No error, as the count of slaves needed in ESI and in guest are same.
		/// </summary>
		Same,
		/// <summary>
		/// ESI requires more slaves than guest, so some slaves are lost from guest.
		/// </summary>
		Shorter,
		/// <summary>
		/// ESI requires less slaves than guest. Here're some slaves in guest, but don't match any slave in ESI.
		/// </summary>
		Longer
	}
}
