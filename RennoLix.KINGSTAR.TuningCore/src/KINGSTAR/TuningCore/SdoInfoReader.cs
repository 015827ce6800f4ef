/*
 * Reads a slave's CoE object dictionary over the API and turns it into lists of SdoObjectInfo, one
 * list per object index, each holding that object's usable sub-entries.
 * GetDeviceDictionaryObjectListsFromSdoInfo fetches the index list, then calls
 * GetObjectEntriesAsync for each index. That method reads the object description and then each
 * sub-index entry description with retries, and uses GetAccess, EtherCatTypeMapper and
 * SdoInfoDataParser to fill each entry. Every blocking wait on the API runs through Task.Run.
 * WriteToXml and ReadFromXml store the nested list as flat SdoObject elements and reload it,
 * regrouping by index on load.
 */
using ESIBase;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SdoInfoReader
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Upper bound on reads of one sub-index entry description; attempts count from 1, so a
        /// sub-index gets at most 5 requests before it is skipped.
        /// </summary>
        private const int MaxRetryAttempts = 5;

        /// <summary>
        /// Returns one list per object index that yielded at least one entry, in ascending index
        /// order. A failing object is logged and left out, but a failure to read either index list
        /// throws KsException. Progress runs from 5 to 100.
        /// </summary>
        public static async Task<List<List<SdoObjectInfo>>> GetDeviceDictionaryObjectListsFromSdoInfo(IApi api, int slaveId, IProgress<(int progress, string message)> progress = null)
        {
            if (api == null)
            {
                throw new ArgumentNullException(nameof(api));
            }

            var result = new List<List<SdoObjectInfo>>();

            progress?.Report((5, KsLanguage.LAN.STARTING_DICTIONARY_READ));

            // Read SDO OD List sizes
            var sizeRequestAsync = api.CoeReadSdoODList(slaveId, ListType: 0);
            // Task.Run moves the blocking WaitForCommand call off the calling thread, and 5 is the
            // timeout handed to the API. The sizes read here are only logged.
            var sizeResponseAsync = await Task.Run(() => api.WaitForCommand(5, true, sizeRequestAsync)); //KsException
            if (sizeResponseAsync.Error || sizeResponseAsync.Value == null)
            {
                throw new KsException("CoeReadSdoODList failed. Failed to read SDO OD List sizes", sizeResponseAsync.ErrorId);
            }
            ushort[] sizes = sizeResponseAsync.Value;
            _logger.Info($"SDO List sizes retrieved: {string.Join(", ", sizes)}");

            // Read SDO OD List
            var ODListAsync = api.CoeReadSdoODList(slaveId, ListType: 1);
            var ODListResponseAsync = await Task.Run(() => api.WaitForCommand(5, true, ODListAsync));
            if (ODListResponseAsync.Error || ODListResponseAsync.Value == null)
            {
                throw new KsException("CoeReadSdoODList failed. Failed to read SDO OD List", ODListResponseAsync.ErrorId);
            }
            // Sorting puts the result lists in ascending index order, whatever order the slave
            // reported them in.
            ushort[] indices = ODListResponseAsync.Value.OrderBy(a => (int)(a)).ToArray();

            int totalObjects = indices.Length;

            foreach (ushort index in indices)
            {
                _logger.Info($"Found SDO Object Index: 0x{index:X4}");
            }

            int processedObjects = 0;

            foreach (ushort index in indices)
            {
                try
                {
                    // Maps processed objects onto the range 5 to 100: with 20 objects and 10 done,
                    // 5 + 10/20*95 = 52.5, which is cut to 52. The loop body never runs for an
                    // empty index list, so totalObjects is not zero here.
                    int currentProgress = 5 + (int)((double)processedObjects / totalObjects * 95);
                    progress?.Report((currentProgress, string.Format(KsLanguage.LAN.READING_OBJECT_PROGRESS, $"0x{index:X4}", processedObjects + 1, totalObjects)));

                    // If every entry of an object is skipped, the returned list is empty and is
                    // not added.
                    var entries = await GetObjectEntriesAsync(api, slaveId, index, 5);
                    if (entries != null && entries.Count > 0)
                    {
                        result.Add(entries);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; processedObjects still advances and the loop
                    // goes on with the next index, so one bad object, such as a failed object
                    // description, costs only its own list.
                    _logger.Warn(ex.Message);
                }

                processedObjects++;
            }

            progress?.Report((100, ""));

            return result;
        }

        /// <summary>
        /// Returns the entries of one object in sub-index order. A failed object description throws
        /// KsException, while any error for a single sub-index is logged inside the loop and costs
        /// only that entry.
        /// </summary>
        private static async Task<List<SdoObjectInfo>> GetObjectEntriesAsync(IApi api, int slaveId, ushort index, double timeout)
        {
            var entries = new List<SdoObjectInfo>();

            // Read object description
            var objDescRequestAsync = api.CoeReadSdoObjectDescription(slaveId, index); 
            var objDescResponse = await Task.Run(() => api.WaitForCommand(timeout, true, objDescRequestAsync));

            if (objDescResponse.Error || objDescResponse.Value == null)
            {
                throw new KsException($"CoeReadSdoObjectDescription failed. Failed to read SDO object description for index 0x{index:X4}", objDescResponse.ErrorId);
            }

            var objDesc = objDescResponse.Value;
            string objectName = objDesc.Name;
            byte maxSubIndex = objDesc.MaxSubIndex;

            // Iterate through sub-indices
            for (int subIndexValue = 0; subIndexValue <= maxSubIndex; subIndexValue++)
            {
                // The counter is an int so that a MaxSubIndex of 255 still ends the loop; a byte
                // counter would wrap to 0 and never exceed 255.
                byte subIndex = (byte)subIndexValue;
                try
                {
                    SdoEntryDescription entryDesc = null;
                    bool success = false;

                    // Retry on read failures
                    for (int attempt = 1; attempt <= MaxRetryAttempts; attempt++)
                    {
                        // Read entry description for this sub-index
                        var entryDescRequestAsync = api.CoeReadSdoEntryDescription(slaveId, index, subIndex); 
                        // Each attempt sends a new request, with no delay between attempts.
                        var entryDescResponse = await Task.Run(() => api.WaitForCommand(timeout, true, entryDescRequestAsync));

                        if (!entryDescResponse.Error && entryDescResponse.Value != null)
                        {
                            entryDesc = entryDescResponse.Value;
                            success = true;
                            break;
                        }

                        // No debug line follows the last attempt, because the warning below
                        // reports the final failure.
                        if (attempt < MaxRetryAttempts)
                        {
                            _logger.Debug($"Retry attempt {attempt}/{MaxRetryAttempts} for index 0x{index:X4}, sub-index 0x{subIndex:X2}");
                        }
                    }

                    if (!success)
                    {
                        _logger.Warn($"CoeReadSdoEntryDescription failed after {MaxRetryAttempts} attempts. Failed to read SDO entry description for index 0x{index:X4}, sub-index 0x{subIndex:X2}");
                        // A sub-index that fails all attempts is left out, and the loop moves on
                        // to the next one.
                        continue;
                    }

                    // Check object access
                    var accessFlags = Enum.GetValues(typeof(EtherCATAccess))
                        .Cast<EtherCATAccess>()
                        .Where(flag => (entryDesc.ObjectAccess & (ushort)flag) != 0);

                    // Entries whose access word matches none of the EtherCATAccess values are
                    // skipped.
                    if (!accessFlags.Any()) continue;

                    // The entry's DataType code is looked up in the attribute-based map, and a
                    // code with no matching EsiBaseType drops the entry.
                    if (!EtherCatTypeMapper.GetEtherCatBaseTypeMap().TryGetValue(entryDesc.DataType, out var baseTypeName))
                    {
                        _logger.Warn($"Data type parse failed. Data type: 0x{entryDesc.DataType:X4} for index 0x{index:X4}, sub-index 0x{subIndex:X2}");
                        continue;
                    }

                    string name = string.Empty;
                    // Sub-index 0 takes the name from the object description. Other sub-indices
                    // take the text that SdoInfoDataParser finds in Data after any unit, default,
                    // min and max fields.
                    if (subIndex == 0)
                    {
                        // Use object name for sub-index 0
                        name = objectName;
                    }
                    else
                    {
                        // Parse entry name from data if available
                        var sdoEntryDetails = SdoInfoDataParser.ParseData(entryDesc);
                        if(sdoEntryDetails.IsNameParsingFailed)
                        {
                            // The parser blanks names containing characters invalid in XML. An
                            // XmlWriter with default settings, as in WriteToXml, rejects such
                            // characters.
                            name = string.Empty;
                            _logger.Warn($"Entry name parse failed for index 0x{index:X4}, sub-index 0x{subIndex:X2}. Using empty string as name.");
                        }
                        else
                        {
                            name = sdoEntryDetails.Description;
                        }
                    }

                    // Access is the rw/wo/ro summary from GetAccess, and the type text is the
                    // EsiBaseType member name.
                    var sdoInfo = new SdoObjectInfo(index, subIndex, name,
                                                    entryDesc.BitLength, baseTypeName.ToString(), GetAccess(entryDesc.ObjectAccess));
                    bool extendedInfo = false;
                    // extendedInfo is set when the combined value for the summarized access kind
                    // is not among the matched access values.
                    if (sdoInfo.Access == CoeAccessType.RO
                        && !accessFlags.Contains(EtherCATAccess.ReadPreOp | EtherCATAccess.ReadSafeOp | EtherCATAccess.ReadOp))
                    {
                        extendedInfo = true;
                    }

                    if (sdoInfo.Access == CoeAccessType.WO
                        && !accessFlags.Contains(EtherCATAccess.WritePreOp | EtherCATAccess.WriteSafeOp | EtherCATAccess.WriteOp))
                    {
                        extendedInfo = true;
                    }

                    if (sdoInfo.Access == CoeAccessType.RW
                        && !accessFlags.Contains(EtherCATAccess.ReadPreOp | EtherCATAccess.ReadSafeOp | EtherCATAccess.ReadOp
                                                 | EtherCATAccess.WritePreOp | EtherCATAccess.WriteSafeOp | EtherCATAccess.WriteOp))
                    {
                        extendedInfo = true;
                    }

                    // Only when extendedInfo is set are the individual matched values written,
                    // joined with " ,"; otherwise AcessDetails is empty.
                    sdoInfo.AcessDetails = extendedInfo ? string.Join(" ,", accessFlags
                        .Select(v => v.ToString())) : "";

                    entries.Add(sdoInfo);
                }
                catch (Exception ex)
                {
                    _logger.Warn($"Failed to read SDO entry description for index 0x{index:X4}, sub-index 0x{subIndex:X2}: {ex.Message}");
                }
            }

            return entries;
        }

        /// <summary>
        /// Summarizes an access word. Any read bit together with any write bit gives "rw", write
        /// bits alone give "wo", and everything else, including a word with none of these bits,
        /// gives "ro". For example, with only ReadOp set, r is true and w is false, so the result
        /// is "ro".
        /// </summary>
        public static string GetAccess(ushort objectAccess)
        {
            var value = objectAccess;

            bool r = (value & (ushort)(EtherCATAccess.ReadPreOp | EtherCATAccess.ReadSafeOp | EtherCATAccess.ReadOp)) != 0;
            bool w = (value & (ushort)(EtherCATAccess.WritePreOp | EtherCATAccess.WriteSafeOp | EtherCATAccess.WriteOp)) != 0;

            if (r && w)
                return "rw";

            if (w)
                return "wo";

            return "ro";
        }

        /// <summary>
        /// Writes every entry of every list as one SdoObject element with six attributes under a
        /// single SdoInformation root. The grouping into lists is not stored; ReadFromXml rebuilds
        /// it from Index. An existing file at outputPath is overwritten.
        /// </summary>
        public static void WriteToXml(List<List<SdoObjectInfo>> result, string outputPath)
        {
            // Ensure directory exists
            string dir = Path.GetDirectoryName(outputPath);
            // GetDirectoryName returns an empty string for a bare file name, and such a path is
            // written relative to the working directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // Setup XML writer settings for readability
            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    ",
                Encoding = Encoding.UTF8
            };

            using (XmlWriter writer = XmlWriter.Create(outputPath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("SdoInformation");

                for (int index = 0; index < result.Count; index++)
                {
                    foreach (var sdoInfo in result[index])
                    {
                        writer.WriteStartElement("SdoObject");

                        // Hex is written without padding, for example Index 0x1A00 and SubIndex
                        // 0x1, and ReadFromXml parses it back with base 16.
                        writer.WriteAttributeString("Index", $"0x{sdoInfo.Index:X}");
                        writer.WriteAttributeString("SubIndex", $"0x{sdoInfo.SubIndex:X}");
                        writer.WriteAttributeString("Name", sdoInfo.Name);
                        writer.WriteAttributeString("BitSize", sdoInfo.BitSize.ToString());
                        writer.WriteAttributeString("Access", sdoInfo.Access.ToString());
                        writer.WriteAttributeString("TypeText", sdoInfo.TypeText);

                        writer.WriteEndElement(); // End SdoObject
                    }
                }

                writer.WriteEndElement(); // End SdoInformation
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Rebuilds the nested list from a file written by WriteToXml. SdoObject elements missing
        /// any of the six attributes are skipped, a malformed number throws from Convert or
        /// int.Parse, and AcessDetails is not restored.
        /// </summary>
        public static List<List<SdoObjectInfo>> ReadFromXml(string inputPath)
        {
            var result = new List<List<SdoObjectInfo>>();
            XmlDocument doc = new XmlDocument();
            doc.Load(inputPath);

            XmlNodeList nodes = doc.SelectNodes("/SdoInformation/SdoObject");

            // Temporary map to group by Index
            var groupedByIndex = new System.Collections.Generic.Dictionary<uint, List<SdoObjectInfo>>();

            foreach (XmlNode node in nodes)
            {
                XmlAttribute indexAttr = node.Attributes["Index"];
                XmlAttribute subIndexAttr = node.Attributes["SubIndex"];
                XmlAttribute nameAttr = node.Attributes["Name"];
                XmlAttribute bitSizeAttr = node.Attributes["BitSize"];
                XmlAttribute accessAttr = node.Attributes["Access"];
                XmlAttribute typeTextAttr = node.Attributes["TypeText"];

                if (indexAttr == null || subIndexAttr == null || nameAttr == null || bitSizeAttr == null || accessAttr == null || typeTextAttr == null)
                {
                    continue;
                }

                // Convert with base 16 accepts the 0x prefix, so "0x1A00" becomes 6656.
                ushort index = Convert.ToUInt16(indexAttr.Value, 16);
                byte subIndex = Convert.ToByte(subIndexAttr.Value, 16);

                var entry = new SdoObjectInfo(
                    index,
                    subIndex,
                    nameAttr.Value,
                    int.Parse(bitSizeAttr.Value),
                    typeTextAttr.Value,
                    accessAttr.Value
                );

                // Entries with the same Index go into one list in document order, whether or not
                // their elements were adjacent in the file.
                if (!groupedByIndex.ContainsKey(index))
                {
                    groupedByIndex[index] = new List<SdoObjectInfo>();
                }

                groupedByIndex[index].Add(entry);
            }

            // Add all groups (lists) to result
            foreach (var group in groupedByIndex.Values)
            {
                result.Add(group);
            }

            return result;
        }
    }
}
