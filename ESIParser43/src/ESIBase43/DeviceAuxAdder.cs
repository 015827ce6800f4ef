/*
 * Adds new device aux records to the database's 100 AUX files, or replaces records already
 * indexed, and keeps the JSON aux index in step. AddAndReplaceDeviceAuxes serializes the records,
 * loads the index and makes sure the files exist. It then splits the records by whether the index
 * already knows their device, and runs replacement before addition. Replacement rewrites the file
 * the index points to. Addition packs records into files below a target size and saves the index
 * after each file is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIParser;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase43
{
    /// <summary>
    /// This class bundles the methods needed to add or replace DeviceAux objects in a folder of .dat files.
    /// Optimized for speed.
    /// </summary>
    public static class DeviceAuxAdder
    {
        /// <summary>
        /// The add/replace split is computed once against the index as loaded, so records added
        /// during this call are never considered for replacement.
        /// </summary>
        public static void AddAndReplaceDeviceAuxes(IEnumerable<EtherCATInfo> ecatInfos, string dbDirectory)
        {
            // Only devices whose aux data has not been removed are taken; the serialized bytes are
            // used here only to estimate file sizes, while the DeviceAux objects themselves are
            // what get saved.
            List<DeviceAuxData> auxDataToAdd = DeviceAuxSerializer.GetSerializedDevAuxes(DeviceAuxSerializer.GetDevAuxesForNotCompressedDevices(ecatInfos).ToList());

            AuxIndex auxIndex = DBReader.ReadOrCreateAuxIndex(dbDirectory);
            List<FileInfo> auxFileInfos = GetOrCreateAuxFiles(dbDirectory).ToList();

            var tuple = GetToAddAndToReplace(auxDataToAdd, auxIndex);

            List<DeviceAuxData> auxToAdd = tuple.Item1;
            List<DeviceAuxData> auxToReplace = tuple.Item2;

            ReplaceDeviceAuxes(auxIndex, auxToReplace, auxFileInfos);
            AddDeviceAuxes(auxIndex, auxToAdd, auxFileInfos, dbDirectory);
        }

        private static void ReplaceDeviceAuxes(AuxIndex auxIndex, List<DeviceAuxData> auxDataToReplace, List<FileInfo> auxFileInfos)
        {
            foreach (DeviceAuxData auxData in auxDataToReplace)
            {
                DeviceLocation deviceLocation;
                // Each record here was found in the index, so the lookup returns the stored entry,
                // and its AuxFileIndex selects the file to rewrite.
                auxIndex.Devices.TryGetValue(new DeviceLocation(auxData.DeviceAux), out deviceLocation);
                FileInfo auxFileInfo = auxFileInfos[deviceLocation.AuxFileIndex];

                // When AuxDatToClass returns null, a new AuxData is started for the file.
                AuxData auxDataOfFile = DatReader.AuxDatToClass(File.ReadAllBytes(auxFileInfo.FullName)) ?? new AuxData();
                // Remove matches by vendor, product and revision, so the old record is dropped
                // before the new one is appended and the file keeps one record per device.
                auxDataOfFile.DeviceAuxes.Remove(auxData.DeviceAux);
                auxDataOfFile.DeviceAuxes.Add(auxData.DeviceAux);

                DatWriter.SaveAuxData(auxFileInfo.FullName, auxDataOfFile);
            }
        }

        private static void AddDeviceAuxes(AuxIndex auxIndex, List<DeviceAuxData> auxDataToAdd, List<FileInfo> auxFileInfos, string dbDirectory)
        {
            // The target size is computed over all 100 files, counting existing bytes plus the new
            // serialized bytes.
            double expectedByteSize = GetAuxFileExpectedByteSize(auxFileInfos.Sum(b => b.Length), 100, auxDataToAdd.Sum(b => b.SerializedData.Count));

            var fileIndexToDevAuxes = GetFileIndexToDevAuxes(auxFileInfos, auxDataToAdd, expectedByteSize);

            //Save files that have been found, overwriting existing devices if they were not supposed to be replaced.
            //Could be faster by reading the longest existing files first but overall should not take too much time.
            foreach (var fileIndexToAuxData in fileIndexToDevAuxes)
            {
                var fileInfo = auxFileInfos[fileIndexToAuxData.Key];

                AuxData auxDataOfFile = DatReader.AuxDatToClass(File.ReadAllBytes(fileInfo.FullName)) ?? new AuxData();
                foreach (DeviceAux deviceAux in fileIndexToAuxData.Value.Select(b => b.DeviceAux))
                {
                    auxDataOfFile.DeviceAuxes.Add(deviceAux);
                    // Each added record gets an index entry naming the file it went into.
                    auxIndex.Devices.Add(new DeviceLocation(deviceAux) { AuxFileIndex = fileIndexToAuxData.Key });
                }

                DatWriter.SaveAuxData(fileInfo.FullName, auxDataOfFile);

                //Overwrite aux index file before going to the next file.
                //Do not wait for all new devices to be processed because we will have created a checkpoint (some files created, some not) at this point and the index is valid once the first batch of devices is processed,

                DBWriter.SaveAuxIndex(auxIndex, dbDirectory);
            }
        }

        /// <summary>
        /// Records whose vendor, product and revision already appear in the index go to the replace
        /// list, all others to the add list; input order is kept in each list.
        /// </summary>
        private static (List<DeviceAuxData>, List<DeviceAuxData>) GetToAddAndToReplace(List<DeviceAuxData> newAuxData, AuxIndex auxIndex)
        {
            List<DeviceAuxData> auxToAdd = new List<DeviceAuxData>();
            List<DeviceAuxData> auxToReplace = new List<DeviceAuxData>();

            foreach (DeviceAuxData auxData in newAuxData)
            {

                if (auxIndex.Devices.Contains(new DeviceLocation(auxData.DeviceAux)))
                {
                    auxToReplace.Add(auxData);
                }
                else
                {
                    auxToAdd.Add(auxData);
                }
            }

            return (auxToAdd, auxToReplace);
        }

        /// <summary>
        /// Lazily yields FileInfo objects for AUX_000 through AUX_099 under AuxiliaryData, creating
        /// any missing file empty; the caller's ToList forces all 100 to be created. File names
        /// have no extension.
        /// </summary>
        private static IEnumerable<FileInfo> GetOrCreateAuxFiles(string dbDirectory)
        {
            if (!Directory.Exists(dbDirectory + "/AuxiliaryData"))
            {
                Directory.CreateDirectory(dbDirectory + "/AuxiliaryData");
            }

            for (int i = 0; i < 100; i++)
            {
                string filePath = GetPath(i);
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
                yield return new FileInfo(filePath);
            }

            string GetPath(int fileIndex)
            {
                return Path.Combine(dbDirectory, "AuxiliaryData", string.Format("AUX_{0:000}", fileIndex));
            }
        }

        /// <summary>
        /// Even share per file, with a floor of 204800 bytes; e.g. 10,000,000 existing plus
        /// 2,000,000 new bytes over 100 files gives 120,000, so 204800 is used.
        /// </summary>
        private static double GetAuxFileExpectedByteSize(long currentFilesSize, int fileCount, int newDataSize)
        {
            return Math.Max(204800d, (currentFilesSize + (double)newDataSize) / fileCount);
        }

        /// <summary>
        /// Assigns new records, in order, to files. It starts at the first file smaller than the
        /// target and fills it until its remaining space reaches zero or below. It then moves to
        /// the next undersized file after the current one.
        /// </summary>
        private static Dictionary<int, List<DeviceAuxData>> GetFileIndexToDevAuxes(List<FileInfo> auxFiles, List<DeviceAuxData> auxToAdd, double expectedByteSize)
        {
            var fileIndexToDevAuxes = new Dictionary<int, List<DeviceAuxData>>();
            int fileIndex = -1;
            FileInfo file;
            double spaceLeft;

            GetNextFile();

            foreach (var auxData in auxToAdd)
            {
                // A record is always placed whole, so remaining space can go negative and a file
                // may exceed the target by up to one record.
                if (spaceLeft <= 0)
                {
                    GetNextFile();
                }

                fileIndexToDevAuxes[fileIndex].Add(auxData);
                spaceLeft -= auxData.SerializedData.Count;
            }

            return fileIndexToDevAuxes;

            void GetNextFile()
            {
                //Get the file with an expected size considering existing bytes and approximate number of new bytes.
                fileIndex = auxFiles.
                    Skip(fileIndex + 1).
                    FirstIndexMatch(b => b.Length < expectedByteSize) + fileIndex + 1;

                // Beyond the last file, KDebugger.ThrowExceptionIfDebugOrUnitTest is called and
                // the index is clamped to AUX_099.
                if (fileIndex > 99)
                {
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    fileIndex = 99;
                }

                file = auxFiles[fileIndex];
                // The file's current length counts against the target, e.g. a 150,000-byte file
                // with a 204800 target takes about 54,800 bytes of new records.
                spaceLeft = expectedByteSize - file.Length;
                fileIndexToDevAuxes.Add(fileIndex, new List<DeviceAuxData>());
            }
        }
    }
}
