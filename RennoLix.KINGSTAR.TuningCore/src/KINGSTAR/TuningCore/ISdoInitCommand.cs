/*
 * Editable SDO init command that can be moved within a list. It combines an object index and
 * subindex, a data type, an encoding, a transition, a data format and an initial value with
 * reading of the current value. The numeric fields have paired text Input properties for entry,
 * and Type, Encoding and Format each have a BindingItem for selection. Write and Execute run
 * asynchronously, Execute yields a string, and MakeCopy returns another command.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISdoInitCommand : ISdoUpdatable, System.ComponentModel.IEditableObject, IMovableItems
    {
        string Title { get; set; }

        /// <summary>
        /// 출력되고 있는 Sdo Command의 Index를 반환합니다.
        /// </summary>
        int GetCommandIndex();
        /// <summary>
        /// The command index and the item index are separate members, each with its own
        /// last-position flag.
        /// </summary>
        bool IsLastCommand { get; }

        int GetIndex();
        bool IsLastItem { get; }

        ushort ObjectIndex { get; set; }
        string ObjectIndexInput { get; set; }

        byte SubIndex { get; set; }
        string SubIndexInput { get; set; }

        global::ESIBase.SdoDataType Type { get; set; }
        /// <summary>
        /// ArrayElementType is nullable, so a command can have no array element type.
        /// </summary>
        global::ESIBase.SdoArrayElementType? ArrayElementType { get; set; }
        int BitSize { get; set; }
        BindingItem TypeBindingItem { get; set; }

        bool IsStringTypeSelected { get; }

        string TypeDisplayText { get; }
        string TypeDisplayToolTip { get; }

        SdoStringEncoding Encoding { get; set; }
        BindingItem EncodingBindingItem { get; set; }

        /// <summary>
        /// The PreOp, SafeOp and Op flag is get-only, while Transition is a settable string.
        /// </summary>
        bool IsPreOpSafeOpOp { get; }
        string Transition { get; set; }

        SdoDataFormat Format { get; set; }
        BindingItem FormatBindingItem { get; set; }
        bool IsUserAllowedToChangeDataFormat { get; }

        string InitialValueText { get; set; }
        string GetInitialValueForData();

        /// <summary>
        /// CurrentValue and IsCurrentValueReadFailed are get-only, so a failed read is reported
        /// through the flag rather than set by callers.
        /// </summary>
        string CurrentValue { get; }
        bool IsCurrentValueReadFailed { get; }

        string WriteValue { get; set; } // string.Empty일 때 None을 표시하는 편의 프로퍼티

        Task Write();
        Task<string> Execute();
        ISdoInitCommand MakeCopy();
        IModuleModel OwnerModule { get; }
    }
}
