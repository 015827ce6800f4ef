using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    public class ArrayInfoEditorService : IArrayInfoEditorService
    {
        /// <summary>
        /// Returns the edited array shape, or the initial one when the editor was cancelled.
        /// </summary>
        public PlcArrayInfo ShowDialogue(PlcArrayInfo initialInfo, int availableBits, int typeSizeInBit)
        {
            var vm = new ArrayInfoEditorVM(initialInfo, availableBits, typeSizeInBit);
            var win = new ArrayInfoEditor { DataContext = vm };
            Locator.MainWindow.OwnWindow(win);
            win.ShowDialog();
            return vm.ResultInfo;
        }
    }

    public class BlockSelectionDialgueService : IBlockSelectionDialgueService
    {
        /// <summary>
        /// Returns the chosen block, or null when the dialog was cancelled or closed.
        /// </summary>
        public ModbusBlock? ShowDialogue(ModbusBlock initialBlock)
        {
            var vm = new BlockSelectionVM(initialBlock);
            var win = new BlockSelection { DataContext = vm };
            Locator.MainWindow.OwnWindow(win);
            return win.ShowDialog() == true ? vm.SelectedBlock : null;
        }
    }

    public class AddressEditingForBlockChangedDialogueService : IAddressEditingForBlockChangedDialogueService
    {
        /// <summary>
        /// Returns the new register address, or null when the dialog was cancelled or closed.
        /// </summary>
        public int? ShowDialogue(ModbusBlock block, int currentAddress, int variableBitSize, IModbusSpaceValidator spaceValidator)
        {
            var vm = new AddressEditingForBlockChangedVM(block, currentAddress, variableBitSize, spaceValidator);
            var win = new AddressEditingForBlockChanged { DataContext = vm };
            Locator.MainWindow.OwnWindow(win);
            return win.ShowDialog() == true ? vm.Address : null;
        }
    }
}
