/*
 * Writes and reads the JSON file that records a database's binary format version; new instances
 * carry DB_VERSION.
 */
using System.IO;
using Newtonsoft.Json;

namespace ESIBase
{
  public class ESIDBIndex
  {
    public static uint DB_VERSION = 3;

    public uint DBVersion { get; set; } = ESIDBIndex.DB_VERSION;

    public void WriteESIDBFile(string path)
    {
      string contents = JsonConvert.SerializeObject(this, Formatting.Indented);
      File.WriteAllText(path, contents);
    }

    public static ESIDBIndex ReadESIDBFile(string path)
    {
      // A file exactly 5 bytes long is not parsed and is taken as format version 1.
      return new FileInfo(path).Length != 5L ? JsonConvert.DeserializeObject<ESIDBIndex>(File.ReadAllText(path)) : new ESIDBIndex()
      {
        DBVersion = 1
      };
    }
  }
}
