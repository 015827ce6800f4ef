using System;

namespace ESIBase
{
    /// <summary>
    /// One object dictionary entry (an object's subindex) as the dictionary views and the tuning
    /// parts list it. The type text must name a known EtherCAT base type.
    /// </summary>
    public class SdoObjectInfo
    {
        public SdoObjectInfo(uint index, uint subIdx, string name, int bitSize, string type, string access)
        {
            Index = index;
            SubIndex = subIdx;
            Name = name;
            BitSize = bitSize;
            Access = ToCoeAccessType(access);
            if (string.IsNullOrEmpty(type))
                throw new ArgumentNullException(nameof(type));
            TypeText = type;
            EsiBaseType = EsiBaseTypeHelper.ConvertToEsiBaseType(type).Value;
            SdoType = EsiBaseTypeHelper.GetCompatibleSdoDataType(EsiBaseType, bitSize);
        }

        public uint Index { get; set; }
        public uint SubIndex { get; set; }
        public string Name { get; set; }
        public int BitSize { get; set; }
        public CoeAccessType Access { get; set; }
        public string TypeText { get; set; }
        public EsiBaseType EsiBaseType { get; set; }
        public SdoDataType? SdoType { get; set; }
        public double CurrentValue { get; set; }

        /// <summary>
        /// The access flags by state (e.g. "ReadPreOp ,ReadOp") when they are not all set; empty otherwise.
        /// </summary>
        public string AcessDetails { get; set; }

        /// <summary>
        /// A missing access is None; RO, RW and WO match in any case, anything else throws.
        /// </summary>
        private static CoeAccessType ToCoeAccessType(string text)
        {
            if (string.IsNullOrEmpty(text))
                return CoeAccessType.None;
            switch (text.ToUpper())
            {
                case "RO":
                    return CoeAccessType.RO;
                case "RW":
                    return CoeAccessType.RW;
                case "WO":
                    return CoeAccessType.WO;
                default:
                    throw new NotSupportedException(text);
            }
        }
    }
}
