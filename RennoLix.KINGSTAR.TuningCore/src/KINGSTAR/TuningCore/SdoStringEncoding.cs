/*
 * Text encodings for SDO strings, including big-endian UTF-16 and ISO-8859-1.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum SdoStringEncoding {
		ASCII,
		UTF8, 
		UTF16,
		UTF16_BigEndian,
		ISO_8859_1
	}
}
