namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// Order gives the enum's numeric codes, so do not reorder.
  /// </summary>
  public enum KsPrintFormat
  {
    // Print as a bit string ('0's and '1's).
    logBit,

    // Print as a hex number (without the '0x' prefix).
    logHex,

    // Print as a two-digit hex number (without the '0x' prefix),
    // with a leading '0' if necessary.
    logHex2,

    // Print as a four-digit hex number (without the '0x' prefix),
    // with leading '0's if necessary.
    logHex4,

    // Print as an eight-digit hex number (without the '0x' prefix),
    // with leading '0's if necessary.
    logHex8,

    /// <summary>
    /// Sixteen-digit hex, suited to 8-byte values.
    /// </summary>
    logHex16,

    // Print as a decimal number.
    logDec,

    // Print as a floating point number.
    // 'Real' is never logged anymore (but still kept for backward compatibility).
    logReal,
  }
}
