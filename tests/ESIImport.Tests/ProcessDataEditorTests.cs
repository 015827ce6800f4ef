using System;
using System.IO;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.Tests;
using Xunit;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport.Tests
{
    /// <summary>
    /// The process data editor of a drive, its models joined as DeviceModelVMsCompositionRoot joins
    /// them (the root itself also builds the CoE dictionary view, whose message box service needs
    /// WPF).
    /// </summary>
    public class ProcessDataEditorTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "esiimport-" + Guid.NewGuid().ToString("N"));
        private readonly DeviceType _drive;
        private readonly AllEntriesVM _inputEntries;

        public ProcessDataEditorTests()
        {
            KsLanguage.LanManager.Initialize();
            Directory.CreateDirectory(_dir);
            var esiPath = Path.Combine(_dir, "Test.xml");
            File.WriteAllText(esiPath, EsiSample.Xml());
            _drive = EsiSample.Load(esiPath).Devices.First();

            var processData = _drive.KS.ProcessData;
            var deviceModel = new DeviceModel(_drive);
            var coeModel = new CoeModel(_drive, processData, deviceModel);
            var smOwner = new SmOwner(_drive.Sm);
            var availableEntries = new AvailableKSEntriesModel(processData.AvailableKSEntries, processData.AvailableKSEntriesForAllAxes);
            var smAssignChangeNotifier = new SmAssignChangeNotifier(smOwner);
            var pdoOwner = new PdoOwner(processData, new SmExcluded(smOwner), coeModel, availableEntries, smAssignChangeNotifier);
            var pdoTable = new PdoTableVM(PdoDir.Tx, coeModel, smOwner, pdoOwner, smAssignChangeNotifier);
            _inputEntries = new AllEntriesVM(deviceModel, PdoDir.Tx, pdoTable, null,
                pdo => pdo?.DefaultEntries ?? new SmartCollection<AppliedEntry>());
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AnEntryBitLengthThatDoesNotFitItsDataTypeIsRefusedAndRevertedOrAcceptedOnceTheTypeFits()
        {
            var statusWord = _inputEntries.EntryEditVMs.First();
            Assert.Equal(0x6041u, statusWord.Model.Index);
            Assert.Equal("UINT", statusWord.DataTypeInput);

            statusWord.BitLenInput = "8";

            Assert.True(statusWord.HasErrors);
            Assert.Equal(16, statusWord.Model.BitLen);

            statusWord.RevertTextInputs();

            Assert.Equal("16", statusWord.BitLenInput);
            Assert.False(statusWord.HasErrors);

            statusWord.BitLenInput = "8";
            statusWord.DataTypeInput = "USINT";

            Assert.False(statusWord.HasErrors);
            Assert.Equal(8, statusWord.BitLen.ConfigValue);
            Assert.Equal("USINT", statusWord.Model.DataType);
        }
    }
}
