/*
 * Contract for adding offline axes and I/O modules from identity values, with checks for whether
 * another can be added; customName is optional.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlavesAdder
	{
		bool CanAddNewAxis();

		bool CanAddNewIO();

		AxisCamp AddOfflineAxis(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null);

		IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null);
	}
}
