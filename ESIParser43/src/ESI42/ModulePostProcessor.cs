/*
 * Completes an imported module. It fills a missing display name the same way as for devices, and
 * sets each PDO's BitLen to the sum of its entries. It then derives the module lengths from those
 * sums.
 */
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
	public static class ModulePostProcessor
	{
		public static void PostProcessModule(EtherCATInfo eactImport, KSModuleType module)
		{
			module.DisplayName = (string.IsNullOrEmpty(module.DisplayName) 
                ? DevicePostProcessor.GetDisplayName(module.Name, eactImport.Vendor.Name) 
                : module.DisplayName);

            IEnumerable<KSPdoType> allPdos = module.RxPdo.Get<KSPdoType>().Union(module.TxPdo.Get<KSPdoType>());

            UpdatePdoBitLenByItsEntries(allPdos);

            // Rx PDOs give the output length and Tx PDOs the input length: Rx PDOs of 16 and 32
            // bits make OutputLength 48.
            module.OutputLength = module.RxPdo.Get<KSPdoType>().Sum((KSPdoType pdo) => pdo.BitLen);
            module.InputLength = module.TxPdo.Get<KSPdoType>().Sum((KSPdoType pdo) => pdo.BitLen);
        }

        public static void UpdatePdoBitLenByItsEntries(IEnumerable<KSPdoType> pdos)
        {
            foreach (KSPdoType pdo in pdos)
            {
                // Replaces any BitLen read from the file; a PDO without entries ends with 0.
                pdo.BitLen = pdo.Entry.Get<PdoTypeEntry>().Sum((PdoTypeEntry entry) => entry.BitLen);
            }
        }
    }
}
