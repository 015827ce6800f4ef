using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ESIBase;
using ESIParser;
using RennoLix.Tests;
using Xunit;

namespace ESIImport.Tests
{
    /// <summary>
    /// A device imported, saved and opened again, and its CoE dictionary read from the open
    /// database (DictionaryCache), as the CoE tab reads it. DeviceAdder/ESILoader, Saver and
    /// DBLoader do not load under Mono (the progress window is in their signatures and state, and
    /// each shows message boxes), so the test loads the ESI file as ESILoader does and saves as
    /// Saver.SaveWithDialog does, with the tool's own database state, import list and removed
    /// devices.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "esiimport-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task ImportedDevicesSavedToANewDatabaseReopenWithTheDriveDictionaryReadFromTheDatabase()
        {
            var esiPath = Path.Combine(_dir, "Test.xml");
            File.WriteAllText(esiPath, EsiSample.Xml());
            var currentDBInfo = new CurrentDBInfo();
            var importListOwner = new ImportListOwner();
            var deviceRemover = new DeviceRemover(importListOwner, null, new Selection());

            importListOwner.ImportList.Add(EsiSample.Load(esiPath));

            var dbFile = Path.Combine(_dir, "Line1", "Database.esidb");
            DBSaver.SaveDBAndRemoveDeviceAuxData(importListOwner.ImportList, DBPaths.GetDBDir(dbFile), deviceRemover.RemovedDevices, null);
            currentDBInfo.SaveFileName = dbFile;

            var reopened = DBReader.ReadDBWithoutAux(dbFile).EtherCatInfoList.Single();
            Assert.Equal(new[] { "Test Drive 100", "Test IO 8" }, reopened.Devices.Select(d => d.Name));
            var drive = reopened.Devices.First();
            Assert.True(drive.IsAuxDataRemoved);

            var dictionaryCache = new DictionaryCache(currentDBInfo);
            var dictionary = await new DeviceDictionaryGetter(dictionaryCache, drive, reopened.Vendor.Id).GetDictionaryData();
            Assert.Equal(new uint[] { 0x6040, 0x6041, 0x607A, 0x6064 }, dictionary.Objects.Select(o => o.IndexValue));
            Assert.Equal(16, dictionary.TypeMappings["UINT"].BitSize);
            Assert.Empty((await dictionaryCache.GetDictionaryData(reopened.Devices.Last(), reopened.Vendor.Id)).Objects);
        }
    }
}
