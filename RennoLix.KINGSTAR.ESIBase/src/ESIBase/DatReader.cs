/*
 * Turns stored database bytes back into objects: AutoConfigDatToClass decodes the main .dat with a
 * given version, stamps that version on each EtherCAT info and post-processes the list, while
 * AuxDatToClass decodes an aux file.
 */
using ESIParser;

namespace ESIBase
{
    public static class DatReader
    {
        /// <summary>
        /// DBReader passes the version read from the .esidb file, so the .dat bytes decode in that
        /// format.
        /// </summary>
        public static KSDataHeader AutoConfigDatToClass(byte[] bytes, uint dbVersion)
        {
            var header = (KSDataHeader)ESIDataReader.BytesToClass(bytes, ESIDataDefinitions.DataType.dataKSHeader, ESIDataReader.ReadKSDataHeader, dbVersion);
            // Every info gets the caller's DB version before post-processing.
            header.EtherCatInfoList.ForEach(ecat => ecat.DBVersion = dbVersion);

            DatKesiPostProcess.PostProcessDatKesi(header.EtherCatInfoList);

            return header;
        }

        public static AuxData AuxDatToClass(byte[] bytes)
        {
            // Always uses ESIDBIndex.DB_VERSION, not a caller value.
            return (AuxData)ESIDataReader.BytesToClass(bytes, ESIDataDefinitions.DataType.dbAuxInfo, ESIDataReader.ReadAdditional, ESIDBIndex.DB_VERSION);
        }
    }
}
