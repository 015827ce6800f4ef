using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// One axis' saved position offset, with the slave identity and unit conversion it was taken
    /// under.
    /// </summary>
    public class PositionOffsetData
    {
        public int AxisIndex { get; set; }
        public SlaveStatus SlaveSts { get; set; }
        public UnitConversionParameters UnitConversion { get; set; }
        public double AxisPositionOffset { get; set; }
    }

    /// <summary>
    /// The identity of an axis' slave on the bus.
    /// </summary>
    public class SlaveStatus
    {
        public SlaveStatus()
        {
        }

        /// <summary>
        /// The identity the connected module reports.
        /// </summary>
        public SlaveStatus(IModuleModel module)
        {
            Name = module.Name;
            VendorId = module.VendorId;
            ProductCode = module.ProductCode;
            RevisionNumber = module.RevisionNumber;
            SerialNumber = module.SerialNumber;
            SlaveId = module.SlaveId;
            SlotId = module.SlotId;
            PhysAddress = module.PhysAddress;
            AliasAddress = module.AliasAddress;
            ExplicitId = module.ExplicitId;
        }

        /// <summary>
        /// The identity the project configures.
        /// </summary>
        public SlaveStatus(IModuleConfig config)
        {
            Name = config.Name.ConfigValue;
            VendorId = config.VendorId.ConfigValue;
            ProductCode = config.ProductCode.ConfigValue;
            RevisionNumber = config.RevisionNumber.ConfigValue;
            SerialNumber = config.SerialNumber.ConfigValue;
            SlaveId = config.SlaveId.ConfigValue;
            SlotId = config.SlotId.ConfigValue;
            PhysAddress = config.PhysAddress.ConfigValue;
            AliasAddress = config.AliasAddress.ConfigValue;
            ExplicitId = config.ExplicitId.ConfigValue;
        }

        public string Name { get; set; }
        public uint VendorId { get; set; }
        public uint ProductCode { get; set; }
        public uint RevisionNumber { get; set; }
        public uint SerialNumber { get; set; }
        public int SlaveId { get; set; }
        public int SlotId { get; set; }
        public uint PhysAddress { get; set; }
        public uint AliasAddress { get; set; }
        public uint ExplicitId { get; set; }
    }

    /// <summary>
    /// An axis' unit conversion: Numerator / Denominator counts per unit, Reverse 1 flips the sign.
    /// </summary>
    public class UnitConversionParameters
    {
        public double Numerator { get; set; }
        public double Denominator { get; set; }
        public int Reverse { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Writes position offset files: one line per axis with name, vendor, product, revision,
    /// serial (hex), slave id, slot id (decimal), phys address, alias, explicit id (hex), axis
    /// index, numerator, denominator, reverse, enabled (0 or 1) and offset.
    /// </summary>
    public static class PositionOffsetDataSerializer
    {
        public static string GenerateFileContent(IEnumerable<PositionOffsetData> offsetDataList)
        {
            var sb = new StringBuilder();
            foreach (var data in offsetDataList)
            {
                var s = data.SlaveSts;
                var u = data.UnitConversion;
                var fields = new[]
                {
                    (s.Name ?? "").Replace(",", " "),
                    Hex(s.VendorId), Hex(s.ProductCode), Hex(s.RevisionNumber), Hex(s.SerialNumber),
                    s.SlaveId.ToString(CultureInfo.InvariantCulture), s.SlotId.ToString(CultureInfo.InvariantCulture),
                    Hex(s.PhysAddress), Hex(s.AliasAddress), Hex(s.ExplicitId),
                    data.AxisIndex.ToString(CultureInfo.InvariantCulture),
                    u.Numerator.ToString("R", CultureInfo.InvariantCulture),
                    u.Denominator.ToString("R", CultureInfo.InvariantCulture),
                    u.Reverse.ToString(CultureInfo.InvariantCulture),
                    u.Enabled ? "1" : "0",
                    data.AxisPositionOffset.ToString("R", CultureInfo.InvariantCulture)
                };
                sb.AppendLine(string.Join(",", fields));
            }
            return sb.ToString();
        }

        private static string Hex(uint value) => "0x" + value.ToString("X", CultureInfo.InvariantCulture);
    }
}
