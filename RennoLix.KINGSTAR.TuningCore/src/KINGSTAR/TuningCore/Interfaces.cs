/*
 * Declares contracts between the tuning tool and the surrounding PLC and EtherCAT environment.
 * IALCOMMAND gathers variable, HMI, project XML, device link, project info, script and project
 * management interfaces into one handle. It adds data block, auxiliary source, POU address,
 * variable list and rename calls. Smaller interfaces cover ESI device data, device display order,
 * name checks, notices when other tools or OPC UA create or remove modules, connecting and
 * disconnecting, and reading object dictionaries and PDO entries.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.ChartControls;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    // ----------------------------------------
    // Interfaces for others
    // ----------------------------------------
    /// <summary> Mid-level interface of ALCOMMAND </summary>
    public interface IALCOMMAND : IGlobalVariableManager, IGlobalVariableGetterExt, ICustomGlobalVariableGetter,  // Variables
                                  IHmiElementManager,   // Hmi
                                  IProjectXmlAccessor,  // Pou
                                  IDeviceLinkHelper,    // DeviceLink
                                  ILogicLabProjectInfo, // Project info
                                  IProjectScriptAccessor, // ScriptFunction
                                  IProjectManagement    // ProjectManagement
    {
        /// <summary>
        /// 增加背景数据信息库（应用数据库/带状态数据库）
        /// </summary> 
        bool AddApplicationDB(int dbIndex, DatablockType dbType, DbElementType dbElemType, int dbSize, DbReadWriteMode dbRWMode);

        /// <summary>
        /// 移除背景数据信息库（应用数据库/带状态数据库）
        /// </summary> 
        /// <param name="dbIndex">数据库编号(DB编号)</param>
        /// <param name="type">数据类型</param>
        bool RemoveApplicationDB(int dbIndex, DatablockType type);

        /// <summary>
        /// 获取辅助源文件程序变量
        /// </summary>        
        /// <param name="modName">源文件模块名</param>
        /// <returns>变量列表,若指定的名字不存在则返回空列表</returns>
        IReadOnlyList<PlcVar> GetAuxSrcVariables(string modName);

        /// <summary>
        /// 添加辅助源文件
        /// </summary>
        /// <param name="plcName">源文件名</param>
        /// <param name="plcContent">源文件源码</param>
        /// <returns> 0：加载成功运行成功       
        /// -1：套字节方式加载失败
        /// -2：运行失败
        /// -3超时       
        /// -4编译失败</returns>
        int AddAuxSource(string plcName, string plcContent);

        /// <summary>
        /// 获取程序程序名对应的地址
        /// </summary>
        /// <param name="name">程序名</param>
        /// <param name="filter">过滤器，待定，请默认为0</param>
        /// <returns></returns>
        uint GetPOUAddress(string name, uint filter);

        /// <summary>
        /// 获取工程下全部PLC变量信息
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<PlcVar> GetProjectVariables();

        /// <summary>
        /// 获取动态代码程序（项目编译后）中载入RunTime的全局变量列表
        /// </summary>
        object GetDynamicProjectVariables();

        /// <summary>
        /// 获取逻辑程序中的全局变量列表
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<PlcVar> GetTargetVariables();

        /// <summary>
        /// 获取工程下结构体下的全部PLC变量信息
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<PlcVar> GetStructMembers(string name);

        /// <summary>
        /// 修改变量名
        /// </summary>
        /// <param name="plcVar">需要修改的变量</param>
        /// <param name="newname">新变量名</param>
        /// <returns>成功则为null, 失败则是文本说明</returns>
        RefactoringResult Refactor(object plcVar, string newname);
    }

    /// <summary>
    /// IESIDataRepository extends IESIData, so a repository is initialized from two downloaded
    /// database folders and then read through ESI.
    /// </summary>
    public interface IESIData
    {
        DefaultAndUserDBData ESI { get; }
    }

    public interface IESIDataRepository : IESIData
    {
        void InitializeWithDownloadedDBs(string izDBDir, string userDBDir);
    }

    public interface IDevicesDisplay : INotifyPropertyChanged
    {
        /// <summary>
        /// IsSortByAlias is settable, while ShowDevicesByAlias is read-only.
        /// </summary>
        bool IsSortByAlias { get; set; }
        bool ShowDevicesByAlias { get; }
    }

    public interface IGlobalVariableNameChecker
    {
        bool IsNameUsed(string name);
    }

    /// <summary>
    /// IExternalConnect and IExternalDisconnect each take a single notification with no arguments.
    /// </summary>
    public interface IExternalConnect
    {
        void OnAxesIoModulesCreatedByOtherOrOpcua();
    }

    public interface IExternalDisconnect
    {
        void OnAxesIoModulesRemovedByOtherOrOpcua();
    }

    public interface IConnector
    {
        /// <summary>
        /// connectionTimeoutSecond is a count of seconds.
        /// </summary>
        Task SwitchMasterToOp(int connectionTimeoutSecond);
    }
    public interface IDisconnector
    {
        Task DisconnectFromKingStar();
    }

    // ----------------------------------------
    // Interfaces for pulic
    // ----------------------------------------
    public interface ICustomGlobalVariableGetter
    {
        /// <summary>
        /// Returns the names as a plain string array.
        /// </summary>
        string[] GetIoVariableNames();
    }

    /// <summary>
    /// Reset takes no arguments and returns nothing, beside the arrange call.
    /// </summary>
    public interface IApplicationDatablockArranger
    {
        void ArrangeApplicationDatablockForIoDevices();
        void Reset();
    }

    public interface IHardwareInfoUpdater
    {
        void UpdateHardwareInfo();
    }

    public interface IESIInfoProvider
    {
        /// <summary>
        /// Dictionary objects are looked up by vendor, product and revision and returned as nested
        /// lists.
        /// </summary>
        List<List<SdoObjectInfo>> GetDictionaryObjectLists(uint vendor, uint product, uint revision);
        /// <summary>
        /// The asynchronous variant also needs the slave id and can report (progress, message)
        /// pairs; progress defaults to null.
        /// </summary>
        System.Threading.Tasks.Task<List<List<SdoObjectInfo>>> GetDeviceDictionaryObjectListsFromSdoInfo(int slaveId, uint vendor, uint product, uint revision, IProgress<(int progress, string message)> progress = null);
        PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision);
        /// <summary>
        /// PDO entries come per device from its three identity values, or per module from vendor
        /// and module ident.
        /// </summary>
        PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent);
    }
}
