using System;
using System.Linq;

namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents the SDO object which is accepted by the slave
    /// </summary>
    public class SdoEntryDescription
    {
        /// <summary>
        /// SDO index
        /// </summary>
        public ushort Index { get; set; }

        /// <summary>
        /// SDO subindex
        /// </summary>
        public byte SubIndex { get; set; }

        /// <summary>
        /// Value info
        /// </summary>
        public byte ValueInfo { get; set; }

        /// <summary>
        /// Data type
        /// </summary>
        public ushort DataType { get; set; }

        /// <summary>
        /// Bit size
        /// </summary>
        public ushort BitLength { get; set; }

        /// <summary>
        /// Access permission
        /// </summary>
        public ushort ObjectAccess { get; set; }

        /// <summary>
        /// Optional data
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Initialize all values and set it to 0
        /// </summary>
        public SdoEntryDescription()
        {
            Index = 0;
	        // DataType is assigned twice and SubIndex is left at its default, which is already 0.
	        DataType = 0;
	        ValueInfo = 0;
	        DataType = 0;
	        BitLength = 0;
	        ObjectAccess = 0;
            Data = null;
        }

        /// <summary>
        /// Parse incoming string from the slave and generate the details
        /// </summary>
        /// <param name="InData">Input string</param>
        internal SdoEntryDescription(byte[] InData)
        {
            // Expects at least 10 bytes of header; a shorter array makes BitConverter or the
            // indexer throw.
            Index = BitConverter.ToUInt16(InData, 0);
            SubIndex = InData[2];
            ValueInfo = InData[3];
            DataType = BitConverter.ToUInt16(InData, 4);
            BitLength = BitConverter.ToUInt16(InData, 6);
            ObjectAccess = BitConverter.ToUInt16(InData, 8);

            // Any bytes after the 10-byte header are copied into Data; with no extra bytes Data is
            // an empty array rather than null.
            int pos = 10;
            if (InData.Length > pos)
            {
                int datasize = InData.Length - pos;
                Data = new byte[datasize];
                Array.Copy(InData, pos, Data, 0, datasize);
            }
            else
                Data = new byte[0];
        }
    }
}
