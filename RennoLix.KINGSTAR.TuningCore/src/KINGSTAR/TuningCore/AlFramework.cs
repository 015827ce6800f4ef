/*
 * Wraps one late-bound host object, held in _alFrameworkCom, and gives it typed methods for
 * project files, PLC variables, HMI elements, window and data access, and device file transfer.
 * Most calls go through CallFunction with a string function name, and the rest call members on the
 * dynamic object directly. Initialize has to supply that object before any other method is used.
 * Replies are converted on the way back: null or boolean replies become null variables, comma
 * lists become arrays, and indexed collections become read-only PlcVar lists. Nonzero status codes
 * and false transfer results become exceptions. The static SaveAndRefactorVariableName chains
 * Save, GetGlobalVariableRef, Refactor and the message service, and the static
 * SkipRefreshGlobalVariables flag applies to every instance.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using System.Collections.Generic;
    using RennoLix.KINGSTAR.AppCore;
    using System.Windows;
    using System.Windows.Threading;

    using log4net;

    public class AlFramework : IALCOMMAND, IGlobalVariableManager, IGlobalVariableGetter, IGlobalVariableAdder, IGlobalVariableGetterExt, ICustomGlobalVariableGetter, IHmiElementManager,
        IProjectXmlAccessor, IDeviceLinkHelper, ILogicLabProjectInfo, IProjectScriptAccessor, IProjectManagement
    {
        /// <summary>
        /// The logger is keyed to the declaring type through reflection, so log output is tagged
        /// with this class without hard-coding its name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every member call on this field is bound at runtime, so a wrong function name or
        /// argument list shows up only when that call executes. The field is public and can also be
        /// assigned without going through Initialize.
        /// </summary>
        public dynamic _alFrameworkCom;

        public const string IO_REF = "IO_REF";
        public const string AXIS_REF = "AXIS_REF";
        public const string CAM_REF = "CAM_REF";
        public const string KS_AXIS_CONF = "KS_AXIS_CONF";
        public const string KS_CAM_CONF = "KS_CAM_CONF";

        /// <summary>
        /// The first non-null object passed in is kept and later calls are ignored. Passing null
        /// leaves the field unset, so a later call can still supply the object.
        /// </summary>
        public void Initialize(object alframeworkComInterface)
        {
            if (_alFrameworkCom != null)
            {
                return;
            }
            _alFrameworkCom = alframeworkComInterface;
        }

        public PlcVar KAssignPLCVar_raw(string typeFilter,
            string dataBlock,
            string prevLabel,
            PLCVARASSIGN_FLAG flags,
            PLCVARTYPES allowedTypes,
            string globalVarsGroup = null)
        {
            var obj = _alFrameworkCom.CallFunction("KScript.KAssignPLCVar_raw",
                typeFilter,
                dataBlock,
                prevLabel,
                flags,
                allowedTypes,
                globalVarsGroup);

            // Both a null reply and any boolean reply are treated as no variable, so the caller
            // gets null instead of a wrapper around something that is not a variable.
            if (obj == null || obj is bool)
            {
                return null;
            }

            return new PlcVar(obj);
        }

        public string[] GetGlobalVariableNamesFromGroup(string globalVarsGroup)
        {
            // The reply is split on commas and empty pieces are dropped, so "a,,b," gives
            // ["a","b"]. Pieces are not trimmed, so "a, b" gives "a" and " b".
            return _alFrameworkCom.CallFunction("KScript.GetGlobalVariableNamesFromGroup",
                globalVarsGroup).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string[] GetIoVariableNames()
        {
            var result = _alFrameworkCom.CallFunction("KScript.GetIoVariableNames");
            // A null or empty reply returns an empty array, so callers never receive null.
            if (string.IsNullOrEmpty(result))
            {
                return (new string[] { });
            }

            return result.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string GetObjectSource(string objName)
        {
            // The same host function reads the source when given only a name, and SetObjectSource
            // calls it with a second argument to write.
            return _alFrameworkCom.CallFunction("logiclab.ObjectSource",
                objName);
        }

        public void SetObjectSource(string objName, string sourceCode)
        {
            this._alFrameworkCom.CallFunction("logiclab.ObjectSource",
                objName,
                sourceCode);
            // After the write, the project is flagged as modified so the host's save state
            // reflects the new source.
            EnableSaveButton();
        }

        public string GetProjectPath()
        {
            return this._alFrameworkCom.CallFunction("logiclab.ProjectPath");
        }

        public string GetProjectFolder()
        {
            // This takes the parent directory of the project file path, so for example
            // "C:\work\plant\app.prj" gives "C:\work\plant". If the path has no parent, GetParent
            // returns null and the ToString call throws.
            return System.IO.Directory.GetParent(GetProjectPath()).ToString();
        }

        public string GetKingStarFilesFolder()
        {
            // Continuing the example, this gives "C:\work\plant\KS_Data".
            return System.IO.Path.Combine(GetProjectFolder(), @"KS_Data");
        }

        public void Close()
        {
            var result = _alFrameworkCom.CallFunction("logiclab.Close");
            // Any nonzero status code becomes a generic exception, and the code itself is
            // discarded.
            if (result != 0)
            {
                throw new Exception("Close project failed");
            }
        }

        public void Save()
        {
            var result = _alFrameworkCom.CallFunction("logiclab.Save");
            if (result != 0)
            {
                throw new Exception("Save project failed");
            }
        }

        public bool AddApplicationDB(int dbIndex, DatablockType dbType, DbElementType dbElemType, int dbSize, DbReadWriteMode dbRWMode)
        {
            // The explicit casts to ushort wrap in an unchecked context, so an index of 70000
            // reaches the host as 4464. The enum values are sent by name, and the read/write mode
            // is sent as its integer value.
            return this._alFrameworkCom.CallFunction("logiclab.AddApplicationDB",
                (ushort)dbIndex,
                dbType.ToString(),
                dbElemType.ToString(),
                (ushort)dbSize,
                (int)dbRWMode);
        }

        public bool RemoveApplicationDB(int dbIndex, DatablockType type)
        {
            return this._alFrameworkCom.CallFunction("logiclab.RemoveApplicationDB",
                (ushort)dbIndex,
                type.ToString());
        }

        public IReadOnlyList<PlcVar> GetAuxSrcVariables(string modName)
        {
            var plcVarList = this._alFrameworkCom.CallFunction("logiclab.GetAuxSrcVariables",
                modName);

            // The returned collection is wrapped element by element through toPlcVarList.
            return toPlcVarList(plcVarList);
        }

        public int AddAuxSource(string plcName, string plcContent)
        {
            return this._alFrameworkCom.CallFunction("logiclab.AddAuxSource",
                plcName,
                plcContent);
        }

        public uint GetPOUAddress(string name, uint filter)
        {
            return this._alFrameworkCom.CallFunction("logiclab.GetPOUAddress",
                name,
                filter);
        }

        public IReadOnlyList<PlcVar> GetProjectVariables()
        {
            var plcVarList = this._alFrameworkCom.CallFunction("logiclab.GetProjectVariables");

            return toPlcVarList(plcVarList);
        }

        public object GetDynamicProjectVariables()
        {
            // This makes the same host call as GetProjectVariables but returns the raw reply
            // without wrapping it.
            return this._alFrameworkCom.CallFunction("logiclab.GetProjectVariables");
        }

        public IReadOnlyList<PlcVar> GetTargetVariables()
        {
            var plcVarList = this._alFrameworkCom.CallFunction("logiclab.GetTargetVariables");

            return toPlcVarList(plcVarList);
        }
        public PlcVar GetGlobalVariable(string name)
        {
            // Under unit testing this returns null without touching the host object, so tests can
            // run without a host. The other lookups here have no such shortcut.
            if (KDebugger.IsUnitTesting)
            {
            	return null;
            }

            var obj = this._alFrameworkCom.CallFunction("logiclab.GetGlobalVariable",
                name);

            if (obj == null)
            {
                return null;
            }

            return new PlcVar(obj);
        }

        public object GetGlobalVariableRef(string name)
        {
            // This returns the unwrapped host object. SaveAndRefactorVariableName passes it to
            // Refactor.
            return this._alFrameworkCom.CallFunction("logiclab.GetGlobalVariable",
                name);
        }

        public PlcVar<T> GetGlobalVariable<T>(string name)
        {
            var obj = this._alFrameworkCom.CallFunction("logiclab.GetGlobalVariable",
                name);

            if (obj == null)
            {
                return null;
            }
            else
            {
                // The typed wrapper is built from the same raw reply that the non-generic overload
                // uses.
                return new PlcVar<T>(obj);
            }
        }

        public PlcArrayVar<T> GetGlobalArrayVariable<T>(string name)
        {
            var obj = this._alFrameworkCom.CallFunction("logiclab.GetGlobalVariable",
                name);

            if (obj == null)
            {
                return null;
            }
            else
            {
                return new PlcArrayVar<T>(obj);
            }
        }

        public IReadOnlyList<PlcVar> GetStructMembers(string name)
        {
            var plcVarList = this._alFrameworkCom.CallFunction("logiclab.GetStructMembers",
                name);

            return toPlcVarList(plcVarList);
        }

        /// <summary>
        /// The host collection is read with a zero-based Item(index) up to Length, and each element
        /// is wrapped in a PlcVar. A Length of 0 yields an empty list. Callers receive a read-only
        /// view.
        /// </summary>
        private static IReadOnlyList<PlcVar> toPlcVarList(dynamic plcVarList)
        {
            var list = new List<PlcVar>();
            for (int index = 0; plcVarList.Length > index; index++)
            {
                list.Add(new PlcVar(plcVarList.Item(index)));
            }
            return list.AsReadOnly();
        }

        public bool DeleteGlobalObject(string name)
        {
            var result = this._alFrameworkCom.CallFunction("logiclab.DeleteGlobalObject",
                name);

            return result;
        }

        public PlcVar AddGlobalVariable(string name, IEC_Type type, string dataBlock, string group, PlcArrayInfo arrayInfo, object initValues, PlcVarAttribute attributes, string description)
        {
            // The IEC type is sent by its enum name, so both overloads reach the host with a type
            // string.
            return AddGlobalVariable(name, type.ToString(), dataBlock, group, arrayInfo, initValues, attributes, description);
        }

        public PlcVar AddGlobalVariable(
            string name,
            string type,
            string dataBlock,
            string group,
            PlcArrayInfo arrayInfo,
            object initValues,
            PlcVarAttribute attributes,
            string description)
        {
            dynamic obj;
            // Non-scalar info selects the array function, which takes three dimension sizes.
            // Scalars use the plain function, with a literal 0 in the slot after the group. In
            // both paths Convert.ToUInt16 throws OverflowException if the attribute value exceeds
            // 65535.
            if (!arrayInfo.IsScalar)
            {
                obj = this._alFrameworkCom.CallFunction("KScript.AddGlobalArrayVariable",
                    name,
                    type,
                    dataBlock,
                    group,
                    arrayInfo.Dimension1Size,
                    arrayInfo.Dimension2Size,
                    arrayInfo.Dimension3Size,
                    initValues,
                    Convert.ToUInt16(attributes),
                    description);
            }
            else
            {
                obj = this._alFrameworkCom.CallFunction("logiclab.AddGlobalVariable",
                    name,
                    type,
                    dataBlock,
                    group,
                    0,
                    initValues,
                    Convert.ToUInt16(attributes),
                    description);
            }

            // Unlike the lookups, which return null, a failed add raises an exception naming the
            // variable.
            if (obj == null)
            {
                throw new Exception("add global " + name + " variable failed");
            }

            return new PlcVar(obj);
        }

        public bool RefreshGlobalVariables()
        {
            // When the static flag is set, every instance skips the host call and reports success.
            if (SkipRefreshGlobalVariables)
            {
                return true;
            }

            return this._alFrameworkCom.CallFunction("logiclab.RefreshGlobalVariables");
        }

        public RefactoringResult Refactor(dynamic plcVar, string newname)
        {
            // The host reply is cast directly to RefactoringResult, so its numeric value must
            // match one of the enum members.
            return (RefactoringResult)this._alFrameworkCom.CallFunction("logiclab.Refactor",
                plcVar,
                newname);
        }

        public object GetDeviceLink()
        {
            return this._alFrameworkCom.CallFunction("logiclab.GetDeviceLink");
        }

        public void UnlockComm()
        {
            this._alFrameworkCom.CallFunction("logiclab.UnlockComm");
        }

        public void Connect(bool on)
        {
            var result = this._alFrameworkCom.CallFunction("logiclab.Connect", on);

            // The flag is passed through unchanged, and any nonzero result throws.
            if (result != 0)
            {
                throw new Exception("Connect to target failed");
            }
        }

        public string CurrentLanguage()
        {
            return this._alFrameworkCom.CurrentLanguage();
        }

        public string HMIGetLinkedWindow(string id, string element)
        {
            return this._alFrameworkCom.HMIGetLinkedWindow(id, element);
        }

        public bool HMISetCurElement(string id, string element)
        {
            return this._alFrameworkCom.HMISetCurElement(id, element);
        }

        public bool HMIEditElement(string winid, string element)
        {
            return this._alFrameworkCom.HMIEditElement(winid, element);
        }

        public string HMIGetElementData(string id, string itemPath)
        {
            // With "as string", a non-string reply yields null instead of throwing. The other
            // string-returning HMI and data members below behave the same way.
            return this._alFrameworkCom.HMIGetElementData(id, itemPath) as string;
        }

        public string HMIGetCurElementData(string id)
        {
            // An empty item path is what distinguishes the current element from the path-based
            // lookup in HMIGetElementData.
            return this._alFrameworkCom.HMIGetElementData(id, "") as string;
        }

        public string HMIGetElementPath(string id, string data)
        {
            return this._alFrameworkCom.HMIGetElementPath(id, data) as string;
        }

        public void HMISetCaption(string id, string element, string caption)
        {
            this._alFrameworkCom.HMISetCaption(id, element, caption);
        }

        public bool HMIAddElement(string id, string element, string path, string caption, string xmlDataPath = "", long opType = 0)
        {
            var result = this._alFrameworkCom.HMIAddElement(id,
                element,
                path,
                caption,
                xmlDataPath,
                opType);

            return result;
        }

        public bool HMIRemoveElement(string id, string path)
        {
            var result = this._alFrameworkCom.HMIRemoveElement(id,
                path);

            return result;
        }

        public string HMIGetCaption(string id, string element)
        {
            return this._alFrameworkCom.HMIGetCaption(id, element) as string;
        }

        public string HMIGetCurElementPath(string id)
        {
            return this._alFrameworkCom.HMIGetCurElementPath(id) as string;
        }

        public void EnableSaveButton()
        {
            // A new GUID is written to the save-helper path on each call, so the stored value
            // differs every time. This is what marks the project as modified.
            this.DataSet(XmlPath.SaveHelper, 0, Guid.NewGuid().ToString());
        }

        public string DataGet(string path, int index)
        {
            return this._alFrameworkCom.DataGet(path,
                index) as string;
        }

        public bool DataSet(string path, int index, object value)
        {
            // Convert.ToBoolean normalises whatever the host returns into a bool.
            return Convert.ToBoolean(this._alFrameworkCom.DataSet(path,
                index, value));
        }

        public bool DataDelete(string path, int index)
        {
            return this._alFrameworkCom.DataDelete(path,
                index);
        }

        public string AddTemplateData(string templateName, string destpath, long opType = 0, bool addTemplateAttr = true)
        {
            return this._alFrameworkCom.AddTemplateData(templateName, destpath, opType, addTemplateAttr) as string;
        }

        public string GetCurrentWindowName()
        {
            return this._alFrameworkCom.GetCurrentWindowName() as string;
        }

        public bool OpenWindow(string name, string title, string data)
        {
            return this._alFrameworkCom.OpenWindow(name, title, data);
        }

        public void OpenWindowAsync(string name, string title, string data)
        {
            try
            {
                // InvokeAsync queues the call at Background priority and returns at once, and the
                // bool from OpenWindow is discarded. The catch only covers scheduling failures,
                // for example when Application.Current is null. It does not cover exceptions
                // thrown later inside OpenWindow.
                Application.Current.Dispatcher.InvokeAsync(() => OpenWindow(name, title, data), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }

        public bool OpenEmptyWindow()
        {
            return OpenWindow("emptypage", "", "");
        }

        public void GDBCopyFileFromDevice(object deviceLink, string sourceFileName, string destinationPath)
        {
            var result = this._alFrameworkCom.CallFunction("GDBFileTransfer.GDBCopyFileFromDevice",
                deviceLink,
                sourceFileName,
                destinationPath);

            // Any reply other than true throws, including a null or non-boolean reply.
            if (result != true)
            {
                throw new Exception("GDBCopyFileFromDevice failed");
            }
        }

        public void GDBCopyFileToDevice(object deviceLink, string sourceFileName, string destinationPath)
        {
            // The transfer parameters are logged before the transfer runs, so they are recorded
            // even if the transfer throws.
            _logger.Info("downloading file. sourceFileName:" + sourceFileName + " destinationPath:" + destinationPath);

            var result = this._alFrameworkCom.CallFunction("GDBFileTransfer.GDBCopyFileToDevice",
                deviceLink,
                sourceFileName,
                destinationPath);

            if (result != true)
            {
                throw new Exception("GDBCopyFileToDevice failed");
            }
        }

         public bool IsDarkTheme()
         {
             return this._alFrameworkCom.IsDarkTheme();
         }

         public long MessageBox(string text, string caption = "", long flags = 0)
         {
             return this._alFrameworkCom.MessageBox(text, caption, flags);
         }

         public static void SaveAndRefactorVariableName(AlFramework alframework,                                        
                                                 string originalName,
                                                 string newName,
                                                 IKMessageBoxService messageBoxService,
                                                 out bool failedToRename)
                                                 
        {
            // Save throws on failure, so a failed save aborts the rename before Refactor is
            // attempted.
            alframework.Save(); // Refactoring does not work before saving

            // Refactor receives the raw host object for the original name. Results not listed
            // among the cases skip the message and the extra save, and fall through with
            // failedToRename set to false.
            switch (alframework.Refactor(alframework.GetGlobalVariableRef(originalName), newName))
            {
                case RefactoringResult.GenericOperationFailed:
                case RefactoringResult.InvalidObjectSpecified:
                    // Both failure codes show the same generic message, and the out flag tells the
                    // caller the rename did not happen.
                    messageBoxService.ShowDialogue(KsLanguage.LAN.OPERATION_FAILED);
                    failedToRename = true;
                    return;

                case RefactoringResult.ProjectWasNotSaved:
                    messageBoxService.ShowDialogue(KsLanguage.LAN.PLZ_SAVE_PROJECT_FIRST);
                    failedToRename = true;
                    return;

                case RefactoringResult.NoOccurrencesFound:
                    // When no references exist, the variable is renamed directly through its Name
                    // setter. The project is then flagged as modified and saved again so the new
                    // name persists.
                    alframework.GetGlobalVariable(originalName).Name = newName;
                    alframework.EnableSaveButton();
                    alframework.Save();
                    break;
            }

            failedToRename = false;
        }

        /// <summary>
        /// This is public, static and mutable, so a single assignment changes
        /// RefreshGlobalVariables for every instance and thread.
        /// </summary>
        public static bool SkipRefreshGlobalVariables = false;

    }
}
