/*
 * Defines a Modbus address range given by a start address and a bit size, and checks whether
 * enough bits are free at an address. When they are not, it returns a localized message, so the
 * bit-space checker's raw count becomes text a user can read.
 */
using System;


namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Used as the range excluded from the used addresses, so a variable does not collide with the
    /// space it already occupies.
    /// </summary>
    public struct ModbusSpace
    {
        public ModbusSpace(int address, int bitSize)
        {
            Address = address;
            BitSize = bitSize;
        }
        public int Address { get; set; }
        public int BitSize { get; set; }
    }
    public class ModbusSpaceValidator : IModbusSpaceValidator
    {
        private readonly IModbusBitSpaceChecker _spaceChecker;

        public ModbusSpaceValidator(IModbusBitSpaceChecker spaceChecker)
        {
            _spaceChecker = spaceChecker ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Returns null when the space fits. For example, 24 free bits against 32 needed gives 24 /
        /// 8 = 3 bytes in the message. Zero free bits gives the address-occupied message instead.
        /// </summary>
        public string Validate(ModbusBlock block, int address, int bitsNeeded, ModbusSpace? alwaysAvailableSpace)
        {
            int spaceAvailable = _spaceChecker.CheckBitSpace(block, address, alwaysAvailableSpace);
            if (spaceAvailable >= bitsNeeded)
                return null;

            if (spaceAvailable == 0)
                return KsLanguage.LAN.ADDRESS_OCCUPIED;

            int numOfBytesAvailable = spaceAvailable / 8;
            return String.Format(KsLanguage.LAN.ONLY_N_BYTES_AVAILABLE_FOR_GIVEN_ADDRESS, numOfBytesAvailable);
        }
    }
}
