/*
 * Holds the description of one SDO object entry as read from device description data. The
 * constructor turns the access text and type text into enum values, and CurrentValue is left for
 * callers to fill in.
 */
using System;

namespace KsTuning
{
    public class SdoObjectInfo
    {
        public SdoObjectInfo(uint index, uint subIdx, string name, string type, string access)
        {
            Index = index;
            SubIndex = subIdx;
            Name = name;
            // Access is converted before the type is checked, so an unknown access string throws
            // NotSupportedException even when the type is also empty.
            Access = toCoeAccessType(access);

            // A null or empty type text is rejected, so every instance has TypeText, EsiBaseType
            // and SdoType derived from a non-empty string.
            if (string.IsNullOrEmpty(type)) throw new ArgumentNullException();
            TypeText = type;
            EsiBaseType = EsiBaseTypeHelper.ConvertToEsiBaseType(type).Value;
            SdoType = EsiBaseTypeHelper.ConvertToSdoDataType(EsiBaseType);
        }

        public uint Index { get; set; }
        public uint SubIndex { get; set; }

        public string Name { get; set; }

        public CoeAccessType Access { get; set; }

        public string TypeText { get; set; }
        public EsiBaseType EsiBaseType { get; set; }
        public SdoDataType? SdoType { get; set; }

        /// <summary>
        /// The constructor does not set this value, so it starts at 0.
        /// </summary>
        public double CurrentValue { get; set; }

        /// <summary>
        /// Matching ignores case: "rw" maps to RW. Null or empty text maps to None, and any other
        /// text, such as "RWR", throws NotSupportedException.
        /// </summary>
        private static CoeAccessType toCoeAccessType(string text)
        {
            if (string.IsNullOrEmpty(text)) return CoeAccessType.None;
            switch (text.ToUpper())
            {
                case "RO":
                    return CoeAccessType.RO;
                case "RW":
                    return CoeAccessType.RW;
                case "WO":
                    return CoeAccessType.WO;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
