/*
 * Parses each listed ESI file into an EtherCATInfo, records the path it came from, then
 * post-processes the whole batch together before returning it.
 */
using System.Collections.Generic;
using System.IO;

namespace ESI42
{
    public class ESIReader
    {
        public List<EtherCATInfo> ReadESIsAndPostProcess(string[] fileNames)
        {
            var esis = new List<EtherCATInfo>();
            foreach (var esiPath in fileNames) {
                using (FileStream fs = File.OpenRead(esiPath)) {
                    // Only parsing is inside the try, so a file that fails to parse is dropped,
                    // while a failure to open it propagates.
                    try {
                        var esi = new EthercatSlaveInformation(fs).EtherCATInfomation;
                        esi.ESIFilePath = esiPath;
                        esis.Add(esi);
                    }
                    catch (System.Exception) {
                        continue;
                    }
                }
            }
            PostProcessor.PostProcessImport(esis);
            return esis;
        }
    }
}
