using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 여러 종류의 값을 모두 포함해서 가지고 있는 객체
    /// </summary>
    public interface IModuleConfig : INotifyPropertyChanged, IModuleNameConfig, IModuleIoConfig
    {
        /// <summary>
        /// Raised on any change to this module's config.
        /// </summary>
        event ModuleConfigChangedEventHandler ModuleConfigChanged;

        /// <summary>
        /// ConfigVal members are plain snapshots; Setting members hold the editable state.
        /// </summary>
        int IndexConfigVal { get; }
        int AliasConfigVal { get; }

        /// <summary>
        /// Actual alias reported by the device, as distinct from the configured one.
        /// </summary>
        int AliasActualVal { get; }

        Setting<bool> Simulation { get; }
        ModuleType ModuleType { get; }

        /// <summary>
        /// Index up 기능을 위해 filter를 추가 적용하지 않은 index를 설정으로 저장. Upload, Dw에서 사용
        /// </summary>
        Setting<int> Index { get; }

        /// <summary>
        /// Controls whether this module is included when exporting.
        /// </summary>
        Setting<bool> IsIncludedForExport { get; }

        /// <summary>
        /// Alias up 기능을 위해 filter를 추가 적용하지 않은 index를 설정으로 저장. Upload, Dw에서 사용
        /// </summary>
        Setting<int> Alias { get; }

        Setting<string> Name { get; }
        Setting<uint> ProductCode { get; }
        Setting<uint> RevisionNumber { get; }
        Setting<uint> SerialNumber { get; }
        Setting<uint> VendorId { get; }
        Setting<int> SlaveId { get; }
        Setting<int> SlotId { get; }
        Setting<ushort> AliasAddress { get; }
        Setting<ushort> ExplicitId { get; }
        Setting<ushort> PhysAddress { get; }

        /// <summary>
        /// A prohibited module is kept in the project but excluded from use.
        /// </summary>
        Setting<bool> Prohibited { get; }

        /// <summary>
        /// Distinguishes an SDO dictionary read from file from one taken from SDO info.
        /// </summary>
        Setting<bool> DictionaryFromSdoInfo { get; } // Sdo 정보에 쓰인 Dictionary가 파일에서 읽어왔는지 아니면 Sdo 정보에 있어서 그 정보를 가져왔는지 원시 자료형인지 구분하기 위한 용도

        /// <summary>
        /// Source of the SDO definitions for this module.
        /// </summary>
        SdoSource SdoSourceConfigVal { get; set; }

        // SDO 입력 목록
        ObservableCollection<ISdoInitCommand> SdoInitCommands { get; set; }
    }
}
