/*
 * Lets the user pick an axis unit from the ESI database. It passes true and the axis mode dialog
 * service to the shared base class, which does all the work.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class SelectAxisFromDbVM : SelectDeviceFromDbVM
    {
        //　ESI_DBから軸ユニットを選択する場合の挙動
        public SelectAxisFromDbVM(IESIData esiData, IGlobalVariableNameChecker nameChecker, IVariableNameValidator varNameValidator, IModulesAdder modulesAdder, IKMessageBoxService messageBoxService
            , IAxisModeSelectDialogService axisModeSelectDialogService)
            : base(esiData, nameChecker, varNameValidator, modulesAdder, true, messageBoxService, axisModeSelectDialogService) { }
    }
}
