/*
 * Six string input encodings; Binary is first and the zero default.
 */
namespace KsTuning
{
  public enum StringInputType
  {
    Binary,
    ASCII,
    UTF8,
    UTF16,
    UTF16_BigEndian,
    ISO_8859_1
  }
}
