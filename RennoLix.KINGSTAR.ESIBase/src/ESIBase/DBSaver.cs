/*
 * Writes an ESI database directory from parsed EtherCATInfo objects. Per-device aux data is saved
 * to the aux folder first, then stripped from every device so the dat file holds what remains, and
 * an index file stamped with the current DB version is written last. Aux data may be copied from a
 * source database, trimmed by a list of removed devices, or rebuilt entirely.
 */
using System.IO;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
	public static class DBSaver
	{
		public static void SaveDBAndRemoveDeviceAuxData(
		  IList<EtherCATInfo> ecatInfos,
		  string outputDBDir,
		  IEnumerable<ESIDeviceId> removedDevices = null,
		  string sourceDBDDir = null)
		{
			if (!Directory.Exists(outputDBDir))
				Directory.CreateDirectory(outputDBDir);
			// Aux data is saved while the devices still carry it; the next call strips it from
			// every device before the dat file is written.
			DBSaver.SaveAuxData(ecatInfos, outputDBDir, removedDevices, sourceDBDDir);
			DBSaver.RemoveDeviceAuxData(ecatInfos);
			DatWriter.SaveDataFile(DBPaths.GetDatPath(outputDBDir), ecatInfos);
			new ESIDBIndex().WriteESIDBFile(DBPaths.GetESIDBFilePath(outputDBDir));
		}

		private static void SaveAuxData(
		  IList<EtherCATInfo> ecatInfos,
		  string outputDBDir,
		  IEnumerable<ESIDeviceId> removedDevices,
		  string sourceDBDDir)
		{
			// More than 20 removed devices (for example 21) rebuilds the whole aux folder: aux
			// data is first restored into ecatInfos from the source index, or from the output
			// index when no source is given. With 20 or fewer, the source aux folder is copied,
			// the listed auxes are deleted and the rest are added or replaced.
			if (LotsOfDevicesRemoved())
			{
				AuxDataRemover.RestoreDeviceAuxData(ecatInfos, DBPaths.GetESIDBFilePath(sourceDBDDir ?? outputDBDir));
				if (Directory.Exists(DBPaths.GetAuxDataDir(outputDBDir)))
					Directory.Delete(DBPaths.GetAuxDataDir(outputDBDir), true);
				DeviceAuxAdder.AddNewAndReplaceExistingDeviceAuxes(ecatInfos, outputDBDir);
			}
			else
			{
				if (sourceDBDDir != null)
					DBSaver.CopyAllAuxDataToDestination(sourceDBDDir, outputDBDir);
				if (removedDevices != null)
					DeviceAuxRemover.RemoveDeviceAuxes(removedDevices, outputDBDir);
				DeviceAuxAdder.AddNewAndReplaceExistingDeviceAuxes(ecatInfos, outputDBDir);
			}

			bool LotsOfDevicesRemoved()
			{
				return removedDevices != null && removedDevices.Count<ESIDeviceId>() > 20;
			}
		}

		private static void CopyAllAuxDataToDestination(string sourceDBDDir, string outputDBDir)
		{
			string auxDataDir = DBPaths.GetAuxDataDir(sourceDBDDir);
			string destDirName = DBPaths.GetAuxDataDir(outputDBDir);
			DBSaver.CopyDirectoryContents(auxDataDir, destDirName);
		}

		private static void CopyDirectoryContents(string sourceDir, string targetDir)
		{
			Directory.CreateDirectory(targetDir);
			// File.Copy is called without overwrite, so a file already present in the target
			// folder throws IOException.
			foreach (string file in Directory.GetFiles(sourceDir))
				File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)));
			foreach (string directory in Directory.GetDirectories(sourceDir))
				DBSaver.CopyDirectoryContents(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
		}

		public static void CreateDBFromKESIs(string sourceKESIDir, string outputDBDir)
		{
			// No removed devices and no source directory are passed, so only the add-and-replace
			// step runs.
			DBSaver.SaveDBAndRemoveDeviceAuxData(EcatInfosCombiner.GetCombinedEcatInfosAndRemoveDuplication(Directory.GetFiles(sourceKESIDir, "*.xml", SearchOption.AllDirectories).Select<string, EtherCATInfo>(file => KESIDeserializer.DeserializeAndPostProcessKesi(file)).ToList<EtherCATInfo>()), outputDBDir, null);
		}

		public static void SaveAuxIndex(AuxIndex auxIndex, string dbDirectory)
		{
			string contents = JsonConvert.SerializeObject(auxIndex, Formatting.Indented);
			string auxIndexFilePath = DBPaths.GetAuxIndexFilePath(dbDirectory);
			// The parent folder is created if missing, and an existing index file is overwritten.
			string fullName = Directory.GetParent(auxIndexFilePath).FullName;
			if (!Directory.Exists(fullName))
				Directory.CreateDirectory(fullName);
			File.WriteAllText(auxIndexFilePath, contents);
		}

		private static void RemoveDeviceAuxData(IList<EtherCATInfo> resultInfos)
		{
			resultInfos.SelectMany<EtherCATInfo, DeviceType>(info => info.Devices).ForEach<DeviceType>(dev => AuxDataRemover.RemoveAuxData(dev));
		}
	}
}
