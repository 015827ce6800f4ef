/*
 * Extensions that classify an IModule and read one digital input as text: "1", "0", or an empty
 * string when the value is unavailable.
 */
using RennoLix.KINGSTAR.Class;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public static class ModuleExtensions
    {
        public static bool IsSimulated(this IModule module)
        {
            // A module counts as simulated only when its product code, vendor id, revision and
            // serial number are all zero.
            return module.ProductCode == 0 && module.VendorId == 0 && module.RevisionNumber == 0 && module.SerialNumber == 0;
        }

        public static bool IsAxis(this IModule module)
        {
            return module is IAxis;
        }

        public static async Task<string> ReadDigitalInput(this IModule module, int offset)
        {
            if (module is IAxis)
            {
                IAxis axis = (IAxis)module;
                // Read failures on an axis are swallowed and returned as an empty string.
                try
                {
                    bool b = await axis.ReadDigitalInputAsync(offset);
                    return b ? "1" : "0";
                }
                catch (System.Exception)
                {
                    return "";
                }
            }
            else if (module is IIoModule)
            {
                IIoModule ioModule = (IIoModule)module;
                // An offset at or past InputLength returns an empty string, so with InputLength 8
                // an offset of 8 gives "". Exceptions from the read below are not caught here and
                // reach the caller.
                if (offset >= ioModule.InputLength)
                {
                    return "";
                }
                bool b = await ioModule.ReadInputBoolAsync(offset);
                return b ? "1" : "0";
            }
            else
            {
                return "";
            }
        }
    }
}
