/*
 * Describes an I/O module that is not connected to the bus, built only from the identity values
 * passed to its constructor. Its input and output lengths are kept as separate properties, each
 * written through the inherited Set helper.
 */
using System.Diagnostics.CodeAnalysis;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class OfflineIO : OfflineModule, IIoModule
    {
        private uint _inputLength;
        public uint InputLength { get => _inputLength; set => Set(ref _inputLength, value); }

        private uint _outputLength;
        public uint OutputLength { get => _outputLength; set => Set(ref _outputLength, value); }

        /// <summary>
        /// The lengths are not set here, so they start at zero until they are assigned.
        /// </summary>
        public OfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber,
            int etherCatIndex, int alias, string name, bool simulation)
        {
            Name = name;
            // The EtherCAT index argument is stored as Index, and the alias is kept as a separate
            // value.
            Index = etherCatIndex;
            Alias = alias;
            VendorId = vendorId;
            ProductCode = productCode;
            RevisionNumber = revision;
            SerialNumber = serialNumber;
            // Type is fixed to IO whatever the arguments are, so every instance reports itself as
            // an I/O module.
            Type = ModuleType.IO;
            Simulation = simulation;
        }
    }
}
