/*
 * Dialogue that returns a chosen type name; it takes an optional bit-size limit as a nullable int.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoVarTypeSelectorService
    {
        string ShowDialogue(int? acceptableTypeBitSizeLimit);
    }
}
