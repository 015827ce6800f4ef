/*
 * Groups the dialogue services a Modbus slave variable needs: a message box, an IO variable type
 * selector, an array info editor, and the address-editing dialogue for a changed block.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSlaveVarDialogueServices
    {
        IKMessageBoxService MessageBoxService { get; }
        IIoVarTypeSelectorService IoVarTypeSelectorService { get; }
        IArrayInfoEditorService ArrayInfoEditorService { get; }
        IAddressEditingForBlockChangedDialogueService AddressEditingForBlockChangedDialogueService { get; }
    }
}
