/*
 * Describes one CoE object dictionary entry: index, subindex, name, access right and ESI type,
 * plus the entry's current value.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public enum CoeAccessType
    {
        RO,
        RW,
        WO,
        None
    }

    public class SdoObjectInfo
    {
        public SdoObjectInfo(UInt32 index, UInt32 subIdx, string name, string type, string access)
        {
            Index = index;
            SubIndex = subIdx;
            Name = name;
            // Access is parsed before the type check, so unknown access text throws
            // NotSupportedException even when the type is empty.
            Access = toCoeAccessType(access);
            // A null or empty type text throws ArgumentNullException.
            if (string.IsNullOrEmpty(type)) {throw new ArgumentNullException();}
            TypeText = type;
            // .Value throws InvalidOperationException for type text that ConvertToEsiBaseType does
            // not recognise, such as a custom type name.
            EsiBaseType = EsiBaseTypeHelper.ConvertToEsiBaseType(type).Value;
            // SdoType stays null for types without an SDO mapping, such as arrays.
            SdoType = EsiBaseTypeHelper.ConvertToSdoDataType(EsiBaseType);
        }

        public UInt32 Index { get; set; }
        public UInt32 SubIndex { get; set; }
        public string Name { get; set; }
        public CoeAccessType Access { get; set; }
        public string TypeText { get; set; }
        public EsiBaseType EsiBaseType { get; set; }
        public SdoDataType? SdoType { get; set; }
        public double CurrentValue { get; set; }

        private static CoeAccessType toCoeAccessType(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return CoeAccessType.None;
            }

            // Case-insensitive, so "rw" maps to RW; any other non-empty text falls through to the
            // throw below.
            switch (text.ToUpper())
            {
                case "RO": return CoeAccessType.RO;
                case "RW": return CoeAccessType.RW;
                case "WO": return CoeAccessType.WO;
            }

            throw new NotSupportedException();
        }
    }
}
