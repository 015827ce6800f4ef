/*
 * Bundles the message box, IO type selector, array info editor and block-change address dialogue
 * that ModbusSlaveVar opens, so they travel as one constructor argument.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModbusSlaveVarDialogueServices : IModbusSlaveVarDialogueServices
    {
        public ModbusSlaveVarDialogueServices(AppCore.IKMessageBoxService messageBoxService,
                IIoVarTypeSelectorService ioVarTypeSelectorService, IArrayInfoEditorService arrayInfoEditorService,
                IAddressEditingForBlockChangedDialogueService addressEditingForBlockChangedDialogueService)
        {
            // All four are required, and any null one throws ArgumentNullException; the properties
            // are get-only, so they stay fixed after construction.
            MessageBoxService = messageBoxService ?? throw new ArgumentNullException();
            IoVarTypeSelectorService = ioVarTypeSelectorService ?? throw new ArgumentNullException();
            ArrayInfoEditorService = arrayInfoEditorService ?? throw new ArgumentNullException();
            AddressEditingForBlockChangedDialogueService = addressEditingForBlockChangedDialogueService ?? throw new ArgumentNullException();
        }

        public AppCore.IKMessageBoxService MessageBoxService { get; }
        public IIoVarTypeSelectorService IoVarTypeSelectorService { get; }
        public IArrayInfoEditorService ArrayInfoEditorService { get; }
        public IAddressEditingForBlockChangedDialogueService AddressEditingForBlockChangedDialogueService { get; }
    }
}
