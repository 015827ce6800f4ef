/*
 * Registers a cam profile as a CAM_REF global variable in the Cam_Tables group and sets the
 * profile's caption in the HMI tree.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class CamTableHelper
    {
        public static void AddCamTableGlobalVar(ICamProfile camProfile, IGlobalVariableAdder globalVariableAdder)
        {
            var variableName = camProfile.Name;
            var variableType = "CAM_REF";
            var intialization = "";
            var group = "Cam_Tables";
            var arrayInfo = new PlcArrayInfo();
            // The Cam_Id text from GetCamVarInitValue is passed in the comment position, while
            // initialization stays empty.
            var comment = GetCamVarInitValue(camProfile.Index);
            var attribute = PlcVarAttribute.None;
            var realAddress = KsLanguage.LAN.AUTO_GEN_VAR_DO_NOT_MODIFY;

            globalVariableAdder.AddGlobalVariable(variableName, variableType, intialization, group, arrayInfo, comment, attribute, realAddress);
        }

        public static string GetCamVarInitValue(int index)
        {
            // Index 3 gives "(Cam_Id := 3)".
            return $"(Cam_Id := {index})";
        }

        /// <summary>
        /// set tree caption according to UI config cam object repository and hmi element manager
        /// </summary>
        public static void SetTreeNodeCaption(ICamProfile camProfile, ICamObjectRepository camObjectRepository, IHmiElementManager hmiElementManager)
        {
            var camIndex = camObjectRepository.GetListIndexOf(camProfile);

            // A negative index means the profile is not in the repository; after the debugger
            // helper call, no caption is set.
            if (camIndex < 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // Tree paths count from 1 while the repository list counts from 0, so list index 0
            // maps to GetCamTablePath(1).
            string path = ElementPath.GetCamTablePath(camIndex + 1);
            hmiElementManager.HMISetCaption(ElementDef.tree1, path, camProfile.Name);
        }
    }
}
