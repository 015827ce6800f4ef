/*
 * Describes one init command by object index and subindex, data type and format, bit size, string
 * encoding, an initial value with its own display text, and a transition string. ArrayElementType
 * is nullable, unlike the other enum-typed properties.
 */
using System;
using System.Text;
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SdoInitCommandData
    {
        public const string IP = "IP";
        public const string PS = "PS";
        public const string SO = "SO";

        public string Title { get; set; }

        public SdoDataType Type { get; set; }

        public ushort ObjectIndex { get; set; }

        public byte SubIndex { get; set; }

        public SdoDataFormat Format { get; set; }

        public SdoArrayElementType? ArrayElementType { get; set; }

        public int BitSize { get; set; }

        public SdoStringEncoding Encoding { get; set; }

        public string InitialValue { get; set; }

        public string InitialValueText { get; set; }

        public string Transition { get; set; }
    }
}
