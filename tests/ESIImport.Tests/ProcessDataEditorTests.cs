/*
 * Builds a drive's process data editor from the first device of the ESI sample, joining its models
 * into one ProcessDataVM with a Tx and an Rx IoMappingVM. The tests then drive its entry edit view
 * models the way the grid's cells write them. xUnit makes a new instance for each test, so every
 * test gets its own temp folder and untouched editor. The tests check three things: a bit length
 * is stored only once the entry's data type fits it, reverting restores the shown text, and in
 * manual configuration edits change the PDO's own entries, its bit length and the offsets of later
 * entries.
 */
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
    /// A drive's process data editor as ProcessDataView shows it: ProcessDataVM, its input mapping
    /// (IoMappingVM) with the PDO table and the entries of the selected PDO, over the models joined
    /// as DeviceModelVMsCompositionRoot joins them. The root itself does not load under Mono: it
    /// also builds the CoE dictionary view, whose message box service's methods return WPF types;
    /// so does PdoAssigner, which shows message boxes, and in its place the summaries hear of no
    /// sync manager assignment.
    /// </summary>
    public class ProcessDataEditorTests : IDisposable
    {
        /// <summary>
        /// Unique for each instance, so no two runs share the written ESI file; Dispose deletes it
        /// with its contents.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "esiimport-" + Guid.NewGuid().ToString("N"));
        private readonly DeviceType _drive;
        private readonly ProcessDataVM _editor;

        public ProcessDataEditorTests()
        {
            KsLanguage.LanManager.Initialize();
            Directory.CreateDirectory(_dir);
            var esiPath = Path.Combine(_dir, "Test.xml");
            File.WriteAllText(esiPath, EsiSample.Xml());
            // The first device is the drive whose input PDO 0x1A00 and status word 0x6041 the
            // tests look for.
            _drive = EsiSample.Load(esiPath).Devices.First();

            // One instance of each model below is shared by both directions' mappings, so the Tx
            // and Rx view models read and change the same process data, PDO owner and sync
            // managers.
            var processData = _drive.KS.ProcessData;
            var deviceModel = new DeviceModel(_drive);
            var coeModel = new CoeModel(_drive, processData, deviceModel);
            var smOwner = new SmOwner(_drive.Sm);
            var availableEntries = new AvailableKSEntriesModel(processData.AvailableKSEntries, processData.AvailableKSEntriesForAllAxes);
            var smExcluded = new SmExcluded(smOwner);
            var smAssignChangeNotifier = new SmAssignChangeNotifier(smOwner);
            var pdoOwner = new PdoOwner(processData, smExcluded, coeModel, availableEntries, smAssignChangeNotifier);
            // Its event is never raised, so the sync manager usage and variables summary see no
            // PDO assignment.
            var pdoAssigner = new NoAssignments();
            var pdoCommonVM = new PdoCommonVM(coeModel);

            // Builds one direction's mapping and is called once for Tx and once for Rx. The PDO
            // table is made first because the entry lists, default variables and sync manager
            // usage all take it.
            IoMappingVM CreateIoMapping(PdoDir dir)
            {
                // A local function, so each caller gets its own header repository instead of
                // sharing one.
                EntryDisplayInfoProviderRepository<EntryHeaderVM> Headers() =>
                    new EntryDisplayInfoProviderRepository<EntryHeaderVM>(dir, info => new EntryHeaderVM(info));
                var pdoTable = new PdoTableVM(dir, coeModel, smOwner, pdoOwner, smAssignChangeNotifier);
                // Both entry lists share one table and differ only in which collection of the
                // selected PDO they show; with no PDO selected they show an empty collection.
                AllEntriesVM Entries(Func<KSPdo, SmartCollection<AppliedEntry>> getEntries) =>
                    new AllEntriesVM(deviceModel, dir, pdoTable, null, getEntries);
                var entriesView = new EntriesViewVM(dir, coeModel, deviceModel, pdoTable,
                    Entries(pdo => pdo?.DefaultEntries ?? new SmartCollection<AppliedEntry>()),
                    Entries(pdo => pdo?.ManualEntries ?? new SmartCollection<AppliedEntry>()),
                    new DefaultVariablesVM(pdoTable, Headers()));
                return new IoMappingVM(deviceModel, dir, pdoCommonVM, pdoTable,
                    new SmUsageVM(pdoTable, dir, smOwner, pdoOwner, coeModel, pdoAssigner),
                    new VariablesSummaryVM(dir, pdoOwner, coeModel, Headers(), availableEntries, pdoAssigner),
                    coeModel, processData, new AvailableEntriesVMCreator(dir, processData.AvailableKSEntries), entriesView);
            }

            // Tx is passed before Rx; InputMappingVM is the mapping whose selected PDO is 0x1A00.
            _editor = new ProcessDataVM(deviceModel, new SlotsModel(deviceModel, _drive.KS), pdoCommonVM,
                CreateIoMapping(PdoDir.Tx), CreateIoMapping(PdoDir.Rx));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Its accessors do nothing, so subscribers are dropped and no assignment is ever reported.
        /// </summary>
        private class NoAssignments : IPdoAssignNotifier
        {
            public event Action<PdoDir, PdoAssignmentType> PdoAssigned { add { } remove { } }
        }

        /// <summary>
        /// In the default configuration the status word is UINT, and a length of 8 is refused: the
        /// model keeps 16 and the row reports an error. Reverting brings the text back to 16. When
        /// the same 8 is entered and the type is then changed to USINT, it is accepted and both
        /// values reach the model.
        /// </summary>
        [Fact]
        public void AnEntryBitLengthThatDoesNotFitItsDataTypeIsRefusedAndRevertedOrAcceptedOnceTheTypeFits()
        {
            var inputs = _editor.InputMappingVM;
            Assert.Equal(0x1A00u, inputs.PdoTableVM.SelectedPdo.Index);
            var statusWord = inputs.EntriesViewVM.AllEntriesVM.EntryEditVMs.First();
            Assert.Equal(0x6041u, statusWord.Model.Index);
            Assert.Equal("UINT", statusWord.DataTypeInput);

            // 8 bits does not fit UINT's 16, so the input is flagged and not written to the model.
            statusWord.BitLenInput = "8";

            Assert.True(statusWord.HasErrors);
            Assert.Equal(16, statusWord.Model.BitLen);

            statusWord.RevertTextInputs();

            Assert.Equal("16", statusWord.BitLenInput);
            Assert.False(statusWord.HasErrors);

            // The refused 8 stays in the input and is checked again when the type changes to
            // USINT.
            statusWord.BitLenInput = "8";
            statusWord.DataTypeInput = "USINT";

            Assert.False(statusWord.HasErrors);
            Assert.Equal(8, statusWord.BitLen.ConfigValue);
            Assert.Equal("USINT", statusWord.Model.DataType);
        }

        /// <summary>
        /// Manual configuration makes the entries editable, and each edit row then edits the PDO's
        /// manual entry. Shrinking the status word from 16 to 8 bits lowers the PDO's length from
        /// 48 to 40, while the default entry keeps 16.
        /// </summary>
        [Fact]
        public void ManualConfigurationEditsThePdosOwnEntriesAndTheTableShowsTheirBitLength()
        {
            var inputs = _editor.InputMappingVM;
            var manual = _editor.PdoCommonVM.PdoConfigTypeValues.Single(type => (PdoConfigType)type.Value == PdoConfigType.Manual);

            // Setting the type writes through to the drive's process data, which the next assert
            // reads.
            _editor.PdoCommonVM.SelectedPdoConfigType = manual;

            Assert.Equal(PdoConfigType.Manual, _drive.KS.ProcessData.Type);
            Assert.True(inputs.EntriesViewVM.IsEditable);
            var pdo = inputs.PdoTableVM.Selected;
            Assert.Equal(48, pdo.BitLength);
            var statusWord = inputs.EntriesViewVM.AllEntriesVM.EntryEditVMs.First();
            Assert.Same(pdo.KSPdo.ManualEntries.First(), statusWord.Model);

            // Type first, then length: the length alone would be refused while the type is still
            // UINT.
            statusWord.DataTypeInput = "USINT";
            statusWord.BitLenInput = "8";

            Assert.Equal(40, pdo.BitLength);
            Assert.Equal(16, pdo.KSPdo.DefaultEntries.First().BitLen);
        }

        /// <summary>
        /// The status word starts at offset 0 and the position at offset 16. Status word to 8 bits
        /// moves the position to 8. Position to 16 bits is refused, because it keeps its 32-bit
        /// length, so its offset stays 8. Back to UINT and 16 bits puts the position at 16. A
        /// refused 8 leaves it there. The type change to USINT then applies the pending 8 and moves
        /// the position to 8.
        /// </summary>
        [Fact]
        public void AnInlineEditOfABitLengthMovesTheLaterEntriesAsTheDialogsEditDoes()
        {
            var inputs = _editor.InputMappingVM;
            _editor.PdoCommonVM.SelectedPdoConfigType = _editor.PdoCommonVM.PdoConfigTypeValues.Single(type => (PdoConfigType)type.Value == PdoConfigType.Manual);
            var rows = inputs.EntriesViewVM.AllEntriesVM.EntryEditVMs;
            var statusWord = rows[0];
            var position = rows[1];
            Assert.Equal(0x6064u, position.Model.Index);
            Assert.Equal(16, position.Model.Offset);

            // The grid's cells write the edit view model's inputs, as AllEntriesView binds them.
            statusWord.DataTypeInput = "USINT";
            statusWord.BitLenInput = "8";

            Assert.Equal(8, statusWord.Model.BitLen);
            // Offsets follow the lengths in order: 0, then 0 + 8.
            Assert.Equal(new[] { 0, 8 }, inputs.PdoTableVM.Selected.KSPdo.ManualEntries.Select(entry => entry.Offset));

            // A length its type refuses is not stored, and the offsets stay.
            position.BitLenInput = "16";

            Assert.Equal(32, position.Model.BitLen);
            Assert.Equal(8, position.Model.Offset);

            // The other order: the length is refused until the type takes it.
            statusWord.DataTypeInput = "UINT";
            statusWord.BitLenInput = "16";
            Assert.Equal(16, position.Model.Offset);
            statusWord.BitLenInput = "8";
            Assert.Equal(16, position.Model.Offset);
            // Only now is the pending 8 accepted, which moves the next entry back by 8 bits.
            statusWord.DataTypeInput = "USINT";

            Assert.False(statusWord.HasErrors);
            Assert.Equal(8, statusWord.Model.BitLen);
            Assert.Equal(8, position.Model.Offset);
        }
    }
}
