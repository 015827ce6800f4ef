namespace BCDConstants {
    /// <summary>
    /// Each enum carries a Guid and a TypeIdentifier with the same scope GUID, which lets the
    /// runtime treat it as equivalent to other embedded copies of the same interop type.
    /// Equivalence needs matching scope, identifier and members, so renaming a member or changing a
    /// value can break that match.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("384DA285-55B5-414F-8EC7-165E6ABA2655")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibraryElementTypes")]
    public enum BcdLibraryElementTypes : int {
        /// <summary>
        /// In hex these values read 0x1TFNNNNN, with T as the second digit and N as the low index.
        /// For example, 285212673 is 0x11000001. Across this enum, the second hex digit follows the
        /// type word in the name: Device 1, String 2, ObjectList 4, Integer 5, Boolean 6,
        /// IntegerList 7.
        /// </summary>
        BcdLibraryDevice_ApplicationDevice = 285212673,
        /// <summary>
        /// 301989890 is 0x12000002: String digit 2, index 2. Index 3 does not appear here, so the
        /// next entry jumps to 0x12000004.
        /// </summary>
        BcdLibraryString_ApplicationPath = 301989890,
        BcdLibraryString_Description = 301989892,
        BcdLibraryString_PreferredLocale = 301989893,
        /// <summary>
        /// 335544326 is 0x14000006, so ObjectList entries use second digit 4 and share one index
        /// sequence with the other types.
        /// </summary>
        BcdLibraryObjectList_InheritedObjects = 335544326,
        /// <summary>
        /// 352321543 is 0x15000007. The index keeps counting across types, so this Integer entry
        /// takes index 7, after the ObjectList at index 6.
        /// </summary>
        BcdLibraryInteger_TruncatePhysicalMemory = 352321543,
        /// <summary>
        /// This entry is listed after index 7 but holds index 8 (0x14000008). Member order in the
        /// source has no effect; only the numeric values are stored and compared.
        /// </summary>
        BcdLibraryObjectList_RecoverySequence = 335544328,
        /// <summary>
        /// 369098761 is 0x16000009: Boolean digit 6, index 9.
        /// </summary>
        BcdLibraryBoolean_AutoRecoveryEnabled = 369098761,
        /// <summary>
        /// 385875978 is 0x1700000A, the only IntegerList entry here, with second digit 7 and index
        /// 10.
        /// </summary>
        BcdLibraryIntegerList_BadMemoryList = 385875978,
        BcdLibraryBoolean_AllowBadMemoryAccess = 369098763,
        BcdLibraryInteger_FirstMegabytePolicy = 352321548,
        BcdLibraryInteger_RelocatePhysicalMemory = 352321549,
        /// <summary>
        /// 369098768 is 0x16000010. The index jumps from 0x0D to 0x10, so the low part is not dense
        /// and cannot serve as an array position.
        /// </summary>
        BcdLibraryBoolean_DebuggerEnabled = 369098768,
        /// <summary>
        /// 352321553 is 0x15000011. Values stored under this entry map to BcdLibrary_DebuggerType
        /// below.
        /// </summary>
        BcdLibraryInteger_DebuggerType = 352321553,
        BcdLibraryInteger_SerialDebuggerPortAddress = 352321554,
        BcdLibraryInteger_SerialDebuggerPort = 352321555,
        BcdLibraryInteger_SerialDebuggerBaudRate = 352321556,
        BcdLibraryInteger_1394DebuggerChannel = 352321557,
        BcdLibraryString_UsbDebuggerTargetName = 301989910,
        BcdLibraryBoolean_DebuggerIgnoreUsermodeExceptions = 369098775,
        /// <summary>
        /// 352321560 is 0x15000018. Its integer values correspond to
        /// BcdLibrary_DebuggerStartPolicy.
        /// </summary>
        BcdLibraryInteger_DebuggerStartPolicy = 352321560,
        BcdLibraryBoolean_EmsEnabled = 369098784,
        BcdLibraryInteger_EmsPort = 352321570,
        BcdLibraryInteger_EmsBaudRate = 352321571,
        /// <summary>
        /// 301989936 is 0x12000030, a String entry whose index jumps straight to 0x30.
        /// </summary>
        BcdLibraryString_LoadOptionsString = 301989936,
        BcdLibraryBoolean_AttemptNonBcdStart = 369098801,
        BcdLibraryBoolean_DisplayAdvancedOptions = 369098816,
        BcdLibraryBoolean_DisplayOptionsEdit = 369098817,
        BcdLibraryInteger_FVEKeyRingAddress = 352321602,
        BcdLibraryBoolean_GraphicsModeDisabled = 369098822,
        /// <summary>
        /// 352321607 is 0x15000047, paired with the BcdLibrary_ConfigAccessPolicy values.
        /// </summary>
        BcdLibraryInteger_ConfigAccessPolicy = 352321607,
        BcdLibraryBoolean_DisableIntegrityChecks = 369098824,
        BcdLibraryBoolean_AllowPrereleaseSignatures = 369098825,
        /// <summary>
        /// 352321611 is 0x1500004B, the highest index in this enum. Its integer values line up with
        /// BcdLibrary_SiPolicy.
        /// </summary>
        BcdLibraryInteger_SiPolicy = 352321611,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("EC8883F8-90B9-417B-A7A7-4DB599639FE6")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibrary_ConfigAccessPolicy")]
    public enum BcdLibrary_ConfigAccessPolicy : int {
        ConfigAccessPolicyDefault = 0,
        ConfigAccessPolicyDisallowMmConfig = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("515F1C87-65DE-4E4C-953D-0612C9876EDA")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibrary_DebuggerStartPolicy")]
    public enum BcdLibrary_DebuggerStartPolicy : int {
        DebuggerStartActive = 0,
        DebuggerStartAutoEnable = 1,
        DebuggerStartDisable = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("CE902CA0-13A5-48C7-910E-87B399C488B1")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibrary_DebuggerType")]
    public enum BcdLibrary_DebuggerType : int {
        DebuggerSerial = 0,
        Debugger1394 = 1,
        DebuggerUsb = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("23B9871B-25C4-45D9-8510-62D894C8CD9B")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibrary_FirstMegabytePolicy")]
    public enum BcdLibrary_FirstMegabytePolicy : int {
        FirstMegabytePolicyUseNone = 0,
        FirstMegabytePolicyUseAll = 1,
        FirstMegabytePolicyUsePrivate = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("BF9A555C-5298-4B64-B21F-77D045974D18")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdLibrary_SiPolicy")]
    public enum BcdLibrary_SiPolicy : int {
        IntegrityServicesDefault = 0,
        IntegrityServicesEnable = 1,
        IntegrityServicesDisable = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("A792F002-D701-4C93-968E-F105F827E393")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdMemDiag_TestMix")]
    public enum BcdMemDiag_TestMix : int {
        TestMixBasic = 0,
        TestMixExtended = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("045979A6-B9D1-4809-B8C9-7FEDF7BE8ABA")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdMemDiag_TesttoFail")]
    public enum BcdMemDiag_TesttoFail : int {
        MemtestStride = 0,
        MemtestMats = 1,
        MemtestInverseCoupling = 2,
        MemtestRandomPattern = 3,
        MemtestCheckerboard = 4,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("8D2EEEC8-B78F-40BD-99E8-0BCB8883AFA1")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_BootStatusPolicy")]
    public enum BcdOSLoader_BootStatusPolicy : int {
        BootStatusPolicyDisplayAllFailures = 0,
        BootStatusPolicyIgnoreAllFailures = 1,
        BootStatusPolicyIgnoreShutdownFailures = 2,
        BootStatusPolicyIgnoreBootFailures = 3,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("958963FA-10B0-4468-BAEC-F62E5511EADB")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_BootUxPolicy")]
    public enum BcdOSLoader_BootUxPolicy : int {
        BgPolicyDisabled = 0,
        BgPolicyBasic = 1,
        BgPolicyStandard = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("593F0515-0A2B-40F2-AFA5-D25882E744D7")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_DriverLoadFailurePolicy")]
    public enum BcdOSLoader_DriverLoadFailurePolicy : int {
        DriverLoadFailurePolicyFatal = 0,
        DriverLoadFailurePolicyUseErrorControl = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("593AF3B0-445B-11DB-B0DE-0800200C9A66")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_HypervisorDebuggerType")]
    public enum BcdOSLoader_HypervisorDebuggerType : int {
        HypervisorDebuggerSerial = 0,
        HypervisorDebugger1394 = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("E4D150F0-445A-11DB-B0DE-0800200C9A66")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_HypervisorLaunchType")]
    public enum BcdOSLoader_HypervisorLaunchType : int {
        HypervisorLaunchOff = 0,
        HypervisorLaunchAuto = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("F2022D3F-E2CF-4C4A-ABDF-2FF23CEB1384")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_NxPolicy")]
    public enum BcdOSLoader_NxPolicy : int {
        NxPolicyOptIn = 0,
        NxPolicyOptOut = 1,
        NxPolicyAlwaysOff = 2,
        NxPolicyAlwaysOn = 3,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("3E0B67FA-9545-4D18-94A0-5F8A10DE957E")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_PAEPolicy")]
    public enum BcdOSLoader_PAEPolicy : int {
        PaePolicyDefault = 0,
        PaePolicyForceEnable = 1,
        PaePolicyForceDisable = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("C7C65422-E94F-47AC-906B-AB655E1BE5DA")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_SafeBoot")]
    public enum BcdOSLoader_SafeBoot : int {
        SafemodeMinimal = 0,
        SafemodeNetwork = 1,
        SafemodeDsRepair = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("58535AB6-31DA-43FE-8D87-3DE008476916")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_TpmBootEntropyPolicy")]
    public enum BcdOSLoader_TpmBootEntropyPolicy : int {
        TpmBootEntropyPolicyDefault = 0,
        TpmBootEntropyPolicyForceDisable = 1,
        TpmBootEntropyPolicyForceEnable = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("BBDF9516-5FD7-46A3-8BAE-C7BBE13191C8")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdOSLoader_X2APICPolicy")]
    public enum BcdOSLoader_X2APICPolicy : int {
        X2APICPolicyDefault = 0,
        X2APICPolicyDisable = 1,
        X2APICPolicyEnable = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("33C36119-64F2-48C0-A867-BD068A78ABCD")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdResumeElementTypes")]
    public enum BcdResumeElementTypes : int {
        BcdResumeDevice_HiberFileDevice = 553648129,
        BcdResumeString_HiberFilePath = 570425346,
        /// <summary>
        /// 637534211 is 0x26000003, so Boolean keeps second digit 6 under the first digit 2.
        /// </summary>
        BcdResumeBoolean_UseCustomSettings = 637534211,
        BcdResumeBoolean_x86PaeMode = 637534212,
        /// <summary>
        /// 553648133 is 0x21000005, a second Device entry at index 5.
        /// </summary>
        BcdResumeDevice_AssociatedOsDevice = 553648133,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("3DDDE433-7343-4B67-B5E7-F66742892B6B")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdSetupTemplateElementTypes")]
    public enum BcdSetupTemplateElementTypes : int {
        BcdSetupInteger_DeviceType = 1157627905,
        BcdSetupString_ApplicationRelativePath = 1107296258,
        BcdSetupString_RamdiskDeviceRelativePath = 1107296259,
        /// <summary>
        /// 1174405124 is 0x46000004. The next Boolean entry jumps to 0x46000010.
        /// </summary>
        BcdSetupBoolean_OmitOsLoaderElements = 1174405124,
        BcdSetupBoolean_RecoveryOs = 1174405136,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("58262605-0332-4775-ADE2-233C712AC121")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("dd6f48d7-d5b2-4901-be88-d140d1c40a07", "BCDConstants.BcdSetup_DeviceType")]
    public enum BcdSetup_DeviceType : int {
        DeviceBootPartition = 1,
        DeviceWindowsPartition = 2,
        DeviceRamdiskBootPartition = 3,
        DeviceRamdiskWindowsPartition = 4,
    }
}
