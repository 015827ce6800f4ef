/*
 * Stores the aux data of parsed EtherCAT devices in the database's fixed set of aux files and
 * keeps the aux index in step. Devices not flagged as aux-removed are serialized once and split
 * against the index into new and already-known entries. Known entries are rewritten in the file
 * the index already assigns them. New entries are packed into files in index order, each file
 * filling up to a target size computed from the current total, and every placement is recorded in
 * the index. All 100 aux files are created up front, so a position in the file list matches the
 * file index stored in the aux index.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESIBase
{
    public static class DeviceAuxAdder
    {
        /// <summary>
        /// Adds new or replaces existing DeviceAux objects in the database.
        /// </summary>
        public static void AddNewAndReplaceExistingDeviceAuxes(IEnumerable<EtherCATInfo> ecatInfos, string dbDirectory)
        {
            // Serializing first gives each entry a byte count, which AddDeviceAuxes uses to size
            // files.
            var serializedAuxDevData = DeviceAuxSerializer.GetSerializedDevAuxes(DeviceAuxSerializer.GetDevAuxesForDevicesWithAuxData(ecatInfos).ToList());
            var auxIndex = DBReader.ReadOrCreateAuxIndex(dbDirectory);

            var (toAdd, toReplace) = GetToAddAndToReplace(serializedAuxDevData, auxIndex);

            // GetOrCreateAuxFiles is lazy, so ToList forces every missing file to be created now
            // and fixes the list order, letting a stored AuxFileIndex be used as a position in it.
            var auxFileInfos = GetOrCreateAuxFiles(dbDirectory).ToList();

            // Replacements leave the index as it is; only AddDeviceAuxes writes it back.
            ReplaceDeviceAuxes(auxIndex, toReplace, auxFileInfos);
            AddDeviceAuxes(auxIndex, toAdd, auxFileInfos, dbDirectory);
        }

        private static void ReplaceDeviceAuxes(AuxIndex auxIndex, List<DeviceAuxData> auxDataToReplace, List<FileInfo> auxFileInfos)
        {
            foreach (var replacedAuxData in auxDataToReplace)
            {
                auxIndex.Devices.TryGetValue(new DeviceLocation(replacedAuxData.DeviceAux), out var deviceLocation);
                // toReplace holds only devices that Contains found in the index, so this lookup is
                // expected to succeed, and its AuxFileIndex picks the file.
                var fileInfo = auxFileInfos[deviceLocation.AuxFileIndex];

                // A null read result is treated as an empty AuxData so the file can still be
                // written.
                var deviceData = DatReader.AuxDatToClass(File.ReadAllBytes(fileInfo.FullName)) ?? new AuxData();
                // Removing before adding makes the new entry take the place of whatever existing
                // entry the list's equality matches.
                deviceData.DeviceAuxes.Remove(replacedAuxData.DeviceAux);
                deviceData.DeviceAuxes.Add(replacedAuxData.DeviceAux);

                DatWriter.SaveAuxData(fileInfo.FullName, deviceData);
            }
        }

        private static void AddDeviceAuxes(AuxIndex auxIndex, List<DeviceAuxData> auxDataToAdd, List<FileInfo> auxFileInfos, string dbDirectory)
        {
            var expectedByteSize = GetAuxFileExpectedByteSize(auxFileInfos.Sum(b => b.Length), DBConstants.AUX_FILE_COUNT, auxDataToAdd.Sum(b => b.SerializedData.Count));
            // Only the files chosen here are read and rewritten below.
            var fileIndexToDevAuxes = GetFileIndexToDevAuxes(auxFileInfos, auxDataToAdd, expectedByteSize);

            foreach (var fileIndexToDevAux in fileIndexToDevAuxes)
            {
                var fileInfo = auxFileInfos[fileIndexToDevAux.Key];
                var deviceData = DatReader.AuxDatToClass(File.ReadAllBytes(fileInfo.FullName)) ?? new AuxData();
                foreach (var devAux in fileIndexToDevAux.Value.Select(auxData => auxData.DeviceAux))
                {
                    deviceData.DeviceAuxes.Add(devAux);
                    // The index records the chosen file position for each new device so that later
                    // reads and replacements find it.
                    auxIndex.Devices.Add(new DeviceLocation(devAux) { AuxFileIndex = fileIndexToDevAux.Key });
                }

                DatWriter.SaveAuxData(fileInfo.FullName, deviceData);
                // Saving inside the loop writes the index after each file, so the saved index
                // covers every file written so far.
                DBSaver.SaveAuxIndex(auxIndex, dbDirectory);
            }
        }

        /// <summary>
        /// Splits on whether the index already holds a location with the entry's vendor, product
        /// code and revision: a device re-imported with the same three values lands in toReplace,
        /// and a new revision lands in toAdd.
        /// </summary>
        private static (List<DeviceAuxData> toAdd, List<DeviceAuxData> toReplace) GetToAddAndToReplace(List<DeviceAuxData> newAuxData, AuxIndex auxIndex)
        {
            var toAdd = new List<DeviceAuxData>();
            var toReplace = new List<DeviceAuxData>();
            foreach (var data in newAuxData)
            {
                if (auxIndex.Devices.Contains(new DeviceLocation(data.DeviceAux)))
                {
                    toReplace.Add(data);
                }
                else
                {
                    toAdd.Add(data);
                }
            }

            return (toAdd, toReplace);
        }

        /// <summary>
        /// Tries to get all existing AUX files in the Database/PngBinData/AuxData directory. If any are
        /// missing, the missing ones are created. All 100 AUX files should exist.
        /// </summary>
        private static IEnumerable<FileInfo> GetOrCreateAuxFiles(string dbDirectory)
        {
            if (!Directory.Exists(DBPaths.GetAuxDataDir(dbDirectory)))
            {
                Directory.CreateDirectory(DBPaths.GetAuxDataDir(dbDirectory));
            }

            // Position i in the returned sequence is always the file named from index i; existing
            // files are left untouched and missing ones are created empty.
            for (int i = 0; i < DBConstants.AUX_FILE_COUNT; i++)
            {
                var path = GetFilePathForIndex(i);
                if (!File.Exists(path))
                {
                    File.Create(path).Dispose();
                }

                yield return new FileInfo(path);
            }

            string GetFilePathForIndex(int fileIndex) => Path.Combine(DBPaths.GetAuxDataDir(dbDirectory), string.Format(DBConstants.AUX_DATA_FILE_PATTERN, fileIndex));
        }

        /// <summary>
        /// Takes the larger of the minimum size and the average size after adding. For example,
        /// 10,000,000 existing bytes plus 500,000 new ones over 100 files gives 105,000, so the
        /// 204,800-byte minimum wins, while 30,000,000 bytes gives 300,000.
        /// </summary>
        private static double GetAuxFileExpectedByteSize(long currentFilesSize, int fileCount, int newDataSize)
        {
            return Math.Max(DBConstants.AUX_FILE_MIN_EXPECTED_SIZE_IN_BYTES, (currentFilesSize + newDataSize) / (double)fileCount);
        }

        /// <summary>
        /// Packs entries into the current file until its room is used up, then moves on. An entry
        /// goes in whenever any room is left, so a file can pass the target by up to one entry.
        /// With a 204,800 target and a 200,000-byte file, a 10,000-byte entry still goes in and
        /// leaves -5,200, and the next entry moves on. The first file is picked before the loop, so
        /// even with nothing to add, one empty entry is returned.
        /// </summary>
        private static Dictionary<int, List<DeviceAuxData>> GetFileIndexToDevAuxes(List<FileInfo> auxFiles, List<DeviceAuxData> auxToAdd, double expectedByteSize)
        {
            var fileIndexToDevAuxes = new Dictionary<int, List<DeviceAuxData>>();
            int fileIndex = -1;
            var file = AdvanceToNextLargestAUXFile();

            // Room is measured against the file's length on disk before this batch is added.
            double GetSpaceLeft() => expectedByteSize - file.Length;

            var spaceLeft = GetSpaceLeft();

            FileInfo AdvanceToNextLargestAUXFile()
            {
                // FirstIndexMatch runs only over the files after the current one, so fileIndex + 1
                // is added to turn its result into a position in the full list; starting at -1
                // makes the first search cover every file.
                fileIndex = auxFiles.Skip(fileIndex + 1).FirstIndexMatch(b => b.Length < expectedByteSize) + fileIndex + 1;

                // A result past the last file is clamped to the last one so the list access stays
                // in range.
                if (fileIndex > DBConstants.AUX_FILE_COUNT - 1)
                {
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    fileIndex = DBConstants.AUX_FILE_COUNT - 1;
                }

                var newFile = auxFiles[fileIndex];
                fileIndexToDevAuxes.Add(fileIndex, new List<DeviceAuxData>());

                return newFile;
            }

            foreach (var auxData in auxToAdd)
            {
                if (spaceLeft <= 0)
                {
                    file = AdvanceToNextLargestAUXFile();
                    spaceLeft = GetSpaceLeft();
                }

                fileIndexToDevAuxes[fileIndex].Add(auxData);
                // Room is charged by the entry's serialized byte count.
                spaceLeft -= auxData.SerializedData.Count;
            }

            return fileIndexToDevAuxes;
        }
    }
}
