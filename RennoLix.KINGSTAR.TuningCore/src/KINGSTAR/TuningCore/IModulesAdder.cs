/*
 * Adds offline axes and IO modules from device identity data, and offers checks for whether
 * another axis or IO module can be added.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesAdder
    {
        bool CanAddNewAxis();
        bool CanAddNewIO();
        /// <summary>
        /// customName and resolution are optional and default to null when omitted.
        /// </summary>
        AxisCamp AddOfflineAxis(AxisMode mode, uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, bool simulation, string customName = null, uint? resolution = null);
        IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, bool simulation, string customName = null);
    }
}
