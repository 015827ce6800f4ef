/*
 * Where SDO data comes from; ESIDatabase is the zero default.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum SdoSource {
		
		ESIDatabase,
		SdoInformation
	}
}
