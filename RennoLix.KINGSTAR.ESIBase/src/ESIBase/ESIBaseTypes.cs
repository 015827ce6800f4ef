/*
 * Small option enums for CoE access rights, auxiliary-data saving and PDO direction.
 */
namespace ESIBase {
	public enum CoeAccessType {
		RO,
		RW,
		WO,
		None
	}

	public enum AuxDataSavingMode {
		SaveForNewOrReplacedDevices,
		SaveForAllDevices
	}

	public enum PdoDir {
		Tx,
		Rx
	}
}
