/*
 * Decodes a byte buffer into either the KS data header or AuxData by passing ESIDataReader the
 * matching data-type tag and reader callback.
 */
using ESIParser;
using ESIBase;

namespace ESIBase43
{
    public static class DatReader
    {
        public static object ToClass(this byte[] bytes)
        {
            return ESIDataReader.BytesToClass(bytes, ESIDataDefinitions.DataType.dataKSHeader, ESIDataReader.ReadKSDataHeader);
        }

        public static AuxData AuxDatToClass(byte[] bytes)
        {
            return (AuxData)ESIDataReader.BytesToClass(bytes, ESIDataDefinitions.DataType.dbAuxInfo, ESIDataReader.ReadAdditional);
        }
    }
}
