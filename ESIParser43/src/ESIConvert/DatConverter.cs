/*
 * Converts data files between formats. DatTov43Dat decodes a v42 .dat, converts its header to the
 * new model and writes it in v43 form. ToLatestDat rewrites a v43 .dat from the Database.esidb
 * found in the same folder.
 */
using System;
using System.IO;
using ESI42;
using ESIBase;
using ESIBase43;

namespace ESIConvert
{ 
    
    public static class DatConverter
    {
        public static void DatTov43Dat(string oldDatPath, string v43DatPath)
        {
            var v42DatContentBytes = File.ReadAllBytes(oldDatPath);
            // The as-cast gives null when the decoded object is not an ESI42 header, and that case
            // is turned into an exception.
            var v42KSDataHeader = ESI42.DatReader.ToClass(v42DatContentBytes) as ESI42.KSDataHeader;
            if (v42KSDataHeader == null) throw new Exception("File content is incorrect");

            var v43KSDataHeader = KSDataHeaderConverter.ToNewHeader(v42KSDataHeader);
            ESIBase43.DatWriter.SaveDataFile(v43DatPath, v43KSDataHeader.EtherCatInfoList);
        }

        public static void ToLatestDat(string v43DatPath)
        {
            // This static setting is assigned before the database is read.
            ESIBase.AppConfig.UpdateProcessDataMappingResultWhenReadingDatOrKesi = ESIConvert.Properties.Settings.Default.UpdateProcessDataMappingResult;
            // The database is looked up next to the .dat file: "data/x.dat" reads
            // "data/Database.esidb". The .dat is then overwritten with what was read.
            var v43DatInfo = ESIBase.DBReader.ReadDBWithoutAux(Path.Combine(Directory.GetParent(v43DatPath).FullName, "Database.esidb"));
            ESIBase.DatWriter.SaveDataFile(v43DatPath, v43DatInfo.EtherCatInfoList);
        }
    }
}
