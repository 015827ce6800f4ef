/*
 * Writes a list of EtherCATInfo objects in the dat format, either to a file or to a memory stream,
 * and writes AuxData to its own file. SerializeToDat first serializes everything into byte lists,
 * then runs the caller's preparation step and opens the destination. Because of that order, the
 * target file is only deleted once serialization has succeeded. The output starts with a header
 * holding the device and module totals from GetDataHeader. A list header follows, then each item's
 * bytes in input order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using static ESIBase.ESIDataDefinitions;
using ESIParser;

namespace ESIBase
{
  public static class DatWriter
  {
    /// <summary>
    /// Creates the parent folder if needed and deletes any existing file, because the stream is
    /// opened with CreateNew, which fails if the file exists. The stream is disposed after writing.
    /// </summary>
    public static void SaveDataFile(string fileName, IList<EtherCATInfo> importList)
    {
      SerializeToDat(importList,
                     () =>
                     {
                       var folder = Directory.GetParent(fileName).FullName;
                       if (!Directory.Exists(folder))
                       {
                         Directory.CreateDirectory(folder);
                       }

                       if (File.Exists(fileName))
                       {
                         File.Delete(fileName);
                       }
                     },
                     () => new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None),
                     true);
    }

    /// <summary>
    /// The returned stream is left open with its position at the end of the written data, so a
    /// reader must seek back to 0 first.
    /// </summary>
    public static MemoryStream SaveDatToMemory(IList<EtherCATInfo> importList)
    {
      return (MemoryStream)SerializeToDat(importList,
                     () =>
                     {
                     },
                     () => new MemoryStream(),
                     false);
    }

    private static Stream SerializeToDat(IList<EtherCATInfo> importList, Action beforeWritingToStream, Func<Stream> getDestinationStream, bool disposeDestinationStream)
    {
      var dataHeader = GetDataHeader(importList);
      var headerBytes = new List<byte>();

      // The header bytes hold the simple properties of KSDataHeader, then a header for the list
      // type, both written with argument 0. The items below are written with 1.
      ESIDataWriter.WriteHeaderAndSimpleProperties(dataHeader, 0, headerBytes, out IList<PropertyInfo> _); // will write to the headerbytes

      headerBytes.AddRange(ESIDataWriter.WriteHeader(new Header(0, dataHeader.EtherCatInfoList.GetType())));

      var tasks = dataHeader.EtherCatInfoList;
      var serializedEcatList = new List<byte>[tasks.Count];
      // Items are serialized in parallel, each into its own array slot, so the written order still
      // matches importList.
      Parallel.For(0, tasks.Count,  i=> { serializedEcatList[i] = ESIDataWriter.ClassToBytes(tasks[i], 1); });

      beforeWritingToStream.Invoke();

      Stream stream = null;
      BinaryWriter writer = null;

      try
      {
        stream = getDestinationStream.Invoke();
        writer = new BinaryWriter(stream);

        writer.Write(headerBytes.ToArray());

        foreach (var ecatBytes in serializedEcatList)
        {
          writer.Write(ecatBytes.ToArray());
        }

        writer.Flush();
        stream.Flush();
      }
      finally
      {
        // Disposing the BinaryWriter would also close the stream, so in the memory case neither is
        // disposed.
        if (disposeDestinationStream)
        {
          writer?.Dispose();
          stream?.Dispose();
        }
      }

      return stream;
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file, but the folder must already exist.
    /// </summary>
    public static void SaveAuxData(string fileName, AuxData auxData)
    {
      using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
      using (var writer = new BinaryWriter(fileStream))
      {
        writer.Write(ESIDataWriter.ClassToBytes(auxData, 0).ToArray());
      }
    }

    /// <summary>
    /// Sums device and module counts, skipping any that are null. For example, two infos with 3 and
    /// 2 devices give NumDevices 5. The list is copied with ToList.
    /// </summary>
    private static KSDataHeader GetDataHeader(IList<EtherCATInfo> importList)
    {
      var _numDevices = 0;
      var _numModules = 0;
      foreach (var slave in importList)
      {
        if (slave.Descriptions?.Devices?.Device != null) {
          _numDevices += slave.Descriptions.Devices.Device.Count;
        }
        if (slave.Descriptions?.Modules?.Module != null) {
          _numModules += slave.Descriptions.Modules.Module.Count;
        }
      }
      return new KSDataHeader {NumDevices = _numDevices, NumModules = _numModules, EtherCatInfoList = importList.ToList()};
    }
  }
}
