/*
 * Lets the user pick an I/O unit from the ESI database. Unlike the axis variant, it passes false
 * and no axis mode dialog service to the shared base class.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectIoFromDbVM : SelectDeviceFromDbVM
    {
        /// <summary>
        /// ESI_DBからIOユニットを選択する場合の挙動
        /// </summary>
        public SelectIoFromDbVM(IESIData esiData, IGlobalVariableNameChecker nameChecker, IVariableNameValidator varNameValidator, IModulesAdder modulesAdder, IKMessageBoxService messageBoxService)
            : base(esiData, nameChecker, varNameValidator, modulesAdder, false, messageBoxService, null) { }
    }
}
