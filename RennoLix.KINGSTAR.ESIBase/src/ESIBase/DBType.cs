/*
 * Selects between the IZDevices and UserDevices device databases.
 */
namespace ESIBase {
	public enum DBType {
		IZDevices,
		UserDevices
	}
}
