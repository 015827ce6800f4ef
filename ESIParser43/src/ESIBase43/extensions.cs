/*
 * Gathers helpers used while importing ESI data. Extension methods cover reflection, hex
 * formatting and parsing, WPF windows and routed commands. Builders create CoE init commands that
 * write PDO indexes into 0x1C12 and 0x1C13, either entry by entry or as one complete-access write.
 * Post-processors fill each imported device's or module's KS info. For devices they detect drives,
 * generate process data and init commands, and set channel counts and index increments, with the
 * object index increment coming from ObjectIndexIncrementGetter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using ESIParser43;
using RennoLix.KINGSTAR.AppCore;
using System.Collections;
using Newtonsoft.Json;

namespace ESIBase43
{
    public static class Extensions
    {
        /// <summary>
        /// Returns true when the property has no getter or a parameterless one, so only indexers
        /// are rejected. A write-only property passes, and reading it with GetValue throws.
        /// </summary>
        public static bool GetterTakesNoParameters(this PropertyInfo info)
        {
            var getter = info.GetMethod;
            return getter == null || getter.GetParameters().Length == 0;
        }

        /// <summary>
        /// Formats with a "#x" prefix and unpadded upper-case hex digits, e.g. 255 gives "#xFF".
        /// ReadHexDecValue accepts the same prefix.
        /// </summary>
        public static string ToHexString(this byte num)
        {
            return $"#x{num:X}";
        }

        /// <summary>
        /// A negative int prints its two's-complement form, e.g. -1 gives "#xFFFFFFFF".
        /// </summary>
        public static string ToHexString(this int num)
        {
            return $"#x{num:X}";
        }

        public static string ToHexString(this uint num)
        {
            return $"#x{num:X}";
        }

        /// <summary>
        /// Showing and restoring the window first, then setting Topmost to true and back to false,
        /// lifts it above other windows without leaving it pinned on top.
        /// </summary>
        public static void BringToFront(this Window window)
        {
            if (window.Visibility != Visibility.Visible)
            {
                window.Visibility = Visibility.Visible;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Topmost = true;
            window.Focus();
            window.Topmost = false;
            window.Focus();
        }

        public static void XMlFormatTextAsync(this FlowDocument flowDoc, string text, UIElement container)
        {
            XMLFlowDocument.XMlFormatTextAsync(flowDoc, text, container);
        }

        /// <summary>
        /// Only ASCII letters, ASCII digits and underscore count, so other Unicode letters return
        /// false.
        /// </summary>
        public static bool IsAlNum(this char ch)
        {
            return ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || '0' <= ch && ch <= '9' || ch == '_';
        }

        public static bool IsRunning(this RoutedCommand command)
        {
            return CommandsManager.IsRoutedCommandRunning(command);
        }

        public static void SetIsRunning(this RoutedCommand command, bool val)
        {
            CommandsManager.SetRoutedCommandIsRunning(command, val);
        }

        /// <summary>
        /// Compares FullPath culture-aware and ignoring case, so paths that differ only in letter
        /// case count as the same file.
        /// </summary>
        public static bool ContainsFile(this ObservableCollection<RecentFile> files, string filename)
        {
            foreach (var file in files)
            {
                if (string.Compare(file.FullPath, filename, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// After trimming, "#x"-prefixed text is read as hex and anything else as decimal, e.g.
        /// "#x1A" gives 26 and " 42 " gives 42. On failure, int.TryParse is tried, so "-1" becomes
        /// 4294967295 through the unchecked cast. Unparsable text gives 0, and so does null text,
        /// which throws at StartsWith and lands in the catch.
        /// </summary>
        public static uint ReadHexDecValue(this string text)
        {
            uint result = 0;
            var txt = text?.Trim();

            try
            {
                result = txt.StartsWith("#x") ? Convert.ToUInt32(txt.Replace("#x", ""), 16) : Convert.ToUInt32(txt);
            }
            catch (Exception)
            {
                if(int.TryParse(txt, out var intVal))
                {
                    result = (uint) intVal;
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }
    }

    public class MultipleAssignmentCmdCreator
    {
        /// <summary>
        /// Clears the counts of 0x1C12 and 0x1C13, writes each output PDO index into 0x1C12 and
        /// each input PDO index into 0x1C13 at sub-indexes 1, 2 and so on, then writes the final
        /// counts. The entries are therefore written while sub-index 0 is zero. Example: two
        /// outputs and one input give 2 + 2 + 1 + 2 = 7 commands.
        /// </summary>
        public static IEnumerable<KSCoEInitCommand> CreateMultiplePdoAssignmentCmd(
            IEnumerable<PdoType> activeInputPdo, IEnumerable<PdoType> activeOutputPdo)
        {
            var allCmd = new List<KSCoEInitCommand>()
            {
                CreateSetCountCmd(0x1C12, 0, "clear sm pdos(0x1C12)"),
                CreateSetCountCmd(0x1C13, 0, "clear sm pdos(0x1C13)")
            };

            byte outputCmdCount = 0;
            foreach (var outputPdo in activeOutputPdo)
            {
                allCmd.Add(CreateCmdForPdoIndex(outputPdo.Index.Index, 0x1C12, outputCmdCount));
                outputCmdCount++;
            }

            byte inputCmdCount = 0;
            foreach (var intPdo in activeInputPdo)
            {
                allCmd.Add(CreateCmdForPdoIndex(intPdo.Index.Index, 0x1C13, inputCmdCount));
                inputCmdCount++;
            }

            // A side with no PDOs keeps the 0 written by its clear command, so no count command is
            // added for it.
            if (outputCmdCount > 0)
            {
                allCmd.Add(CreateSetCountCmd(0x1C12, outputCmdCount, "download pdo 0x1C12 count"));
            }

            if (inputCmdCount > 0)
            {
                allCmd.Add(CreateSetCountCmd(0x1C13, inputCmdCount, "download pdo 0x1C13 count"));
            }

            return allCmd;
        }

        /// <summary>
        /// Writes a one-byte value to sub-index 0, which holds the number of assigned entries, in
        /// the PS transition.
        /// </summary>
        public static KSCoEInitCommand CreateSetCountCmd(uint assignmentIndex, byte count, string comment)
        {
            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = 0,
                Transition = "PS",
                Comment = comment,
                Data = new CoEInitCmdData
                {
                    Data = new ObservableCollection<byte> {count}
                }
            };
        }

        /// <summary>
        /// The sub-index is the number of entries already written plus one, so the first PDO lands
        /// at sub-index 1. The data bytes come from GetReversedBytes of the PDO index.
        /// </summary>
        public static KSCoEInitCommand CreateCmdForPdoIndex(uint pdoIndex, uint assignmentIndex, byte existingCmdCount)
        {
            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = existingCmdCount + 1u,
                Transition = "PS",
                Comment = $"download pdo 0x{assignmentIndex:X} index",
                Data = new CoEInitCmdData
                {
                    Data = new ObservableCollection<byte>(pdoIndex.GetReversedBytes())
                }
            };
        }
    }

    public class SingleAssignmentCmdCreator
    {
        /// <summary>
        /// Builds one complete-access command for sub-index 0 and all entries, and returns null
        /// when there are no PDOs. The data starts with two bytes ahead of the entries, and the
        /// first is raised once per PDO. For example, three PDOs give a first byte of 3, then 0,
        /// then each PDO's index bytes.
        /// </summary>
        public static KSCoEInitCommand CreateSinglePdoAssignmentCmd(uint assignmentIndex, IEnumerable<PdoType> pdos)
        {
            if (pdos.Count() == 0)
                return null;

            var data = new ObservableCollection<byte> {0, 0};
            foreach (var pdo in pdos)
            {
                AddPdoIndexToData(pdo.Index.Index, data);
            }

            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = 0,
                Transition = "PS",
                Comment = $"download pdo 0x{assignmentIndex:X}",
                Data = new CoEInitCmdData {Data = data},
                CompleteAccess = true
            };
        }

        private static void AddPdoIndexToData(uint pdoIndex, ObservableCollection<byte> data)
        {
            foreach (var indexByte in pdoIndex.GetReversedBytes())
            {
                data.Add(indexByte);
            }

            data[0]++; //increment subIndex-0 value
        }
    }

    public static class DevicePostProcessor
    {
        /// <summary>
        /// Replaces the KSDeviceInfo first, then fills it from the ESI data. Drive detection feeds
        /// the later steps. ProcessData must exist before the process-data init commands and the
        /// sync-manager default sizes are derived from it.
        /// </summary>
        public static void PostProcessDevice(EtherCATInfo eactImport, DeviceType device)
        {
            device.VendorSpecific.KSDeviceInfo = new KSDeviceInfo();
            var isDrive = GetIsDrive(device.GroupType, device.Profile.Get());

            device.KS.IsDrive = isDrive;
            device.KS.DisplayName = GetDisplayName(device.Name ?? "", eactImport.Vendor.Name ?? "");
            // A device counts as modular only when it is not a drive and lists at least one slot.
            // A null Slots or Slot list counts as zero.
            device.KS.IsModularDeviceProfileType = !isDrive && (device.Slots?.Slot?.Get()?.Count() ?? 0) > 0;

           
            var objectMappings = new DictionaryObjectMappings(device.Dictionaries);
            device.KS.ProcessData = KSProcessDataGenerator.GenerateFromEsiDevice(isDrive, device, objectMappings, device.KS.IsMdpIO);
            device.KS.SelectedOpMode = GetFirstAssignActivateDcOpMode((device.Dc?.OpMode).Get());

            // These are fixed values not read from the ESI data: 1000 for the minimum cycle time
            // and the interval, and 10000 for the default resolution.
            device.KS.MinimumCycleTime = 1000;
            device.KS.CycleTimeInterval = 1000;
            device.KS.DefaultResolution = 10000;

            SetResolutionObject(device.KS, objectMappings);

            device.KS.IsPositiveOverTravelSupported = true;
            device.KS.IsNegativeOverTravelSupported = true;
            device.KS.PotOffset = 1;
            device.KS.NotOffset = 0;
            device.KS.DriveChannelCount = GetChannelCount(isDrive, device);

            // For drives the object index increment can fall back to a dictionary measurement or a
            // default. Other devices take the ESI SlotIndexIncrement, or 0 when it is absent.
            device.KS.SlotObjectIndexIncrement = isDrive ? ObjectIndexIncrementGetter.GetObjectIndexIncrementForDrive(device) : ObjectIndexIncrementGetter.GetObjectIndexIncrementFromESI(device);
            device.KS.SlotPdoIndexIncrement = isDrive ? PdoIndexIncrementGetter.GetPdoIndexIncrementForDrive(device) : PdoIndexIncrementGetter.GetPdoIndexIncrementFromESI(device);
            device.KS.DownloadModuleAddressList = device.Slots?.DownloadModuleAddressList ?? false;
            device.KS.DownloadModuleIdentList = device.Slots?.DownloadModuleIdentList ?? false;
            device.KS.DownloadModuleIdentListUsingCompleteAccess = device.Mailbox?.CoE?.CompleteAccess == true;

            device.KS.MotionProtocol = isDrive ? MotionProtocol.CiA402 : MotionProtocol.None;
            device.KS.ModularDeviceProfileType = device.KS.IsModularDeviceProfileType ? ModularDeviceProfileType.MDP : ModularDeviceProfileType.None;

            // ESI init commands whose index is one of the sync managers' init indexes are left out
            // here. ProcessDataInitCmds is built separately from the Sm list and the process data.
            device.KS.DefaultAndUserInitCmds = FilterPdoAssignmentCommands((device.Mailbox?.CoE?.InitCmd).Get(), device.Sm).ToSmartCollection();
            device.KS.ProcessDataInitCmds = ProcessDataInitCmdsGenerator.GetProcessDataInitCmds(device.Sm, new CoEInfo(device.Mailbox?.CoE), device.KS.ProcessData, isDrive, device.KS.IsModularDeviceProfileType);
            SmDefaultSizeUpdator.UpdateSmDefaultSize(device.Sm, device.KS.ProcessData.PDOs, device.KS.ProcessData.Type);
            SetSpecialCoeInitCmdsToAdaptAutomatically(device);
        }

        private static IEnumerable<KSCoEInitCommand> FilterPdoAssignmentCommands(
            IEnumerable<KSCoEInitCommand> cmds, IEnumerable<DeviceTypeSm> sms)
        {
            var smInitIndexes =
                CoeCommandHelper.GetIoSmInitCmdIndexes(sms.Select(sm => new SyncManagerWithPdo(sm.Sm)).ToList<ISyncMangerType>());
            return cmds.Where(cmd => !smInitIndexes.Contains(cmd.Index));
        }

        /// <summary>
        /// A name longer than 32 characters is cut to its first 31, while a name of exactly 32
        /// stays whole. Example: a 40-character vendor name and "X" give 31 vendor characters, a
        /// space and "X". Both arguments must be non-null.
        /// </summary>
        public static string GetDisplayName(string deviceName, string vendorName)
        {
            string shortVendorName = (vendorName.Length > 32) ? vendorName.Substring(0, 31) : vendorName;
            string shortDeviceName = (deviceName.Length > 32) ? deviceName.Substring(0, 31) : deviceName;
            return shortVendorName + " " + shortDeviceName;
        }


        /// <summary>
        /// Prefers the first op mode with a non-zero AssignActivate, then the first op mode of any
        /// kind, and finally a new OpMode, so the result is never null.
        /// </summary>
        private static OpMode GetFirstAssignActivateDcOpMode(IEnumerable<OpMode> opModes)
        {
            var firstAssignActivateOpMode = opModes.FirstOrDefault(opmode => opmode.AssignActivate != 0);
            if (firstAssignActivateOpMode != null)
            {
                return firstAssignActivateOpMode;
            }

            return opModes.FirstOrDefault() ?? new OpMode();
        }

        private static bool GetIsDrive(string groupType, IEnumerable<DeviceTypeProfileType> profiles)
        {
            return IsGroupTypeHasDriveKeyword(groupType) || Contains402Profile(profiles);
        }

        /// <summary>
        /// Tests for the words as substrings, ignoring case, so "ServoDrives" or "Multi-Axis" marks
        /// a drive. Null or empty text is not a drive.
        /// </summary>
        private static bool IsGroupTypeHasDriveKeyword(string groupType)
        {
            if (string.IsNullOrEmpty(groupType))
                return false;

            var groupTypeVal = groupType.ToLower();
            return (groupTypeVal.Contains("drive")) || (groupTypeVal.Contains("axis")) || (groupTypeVal.Contains("servo"));
        }

        /// <summary>
        /// Profile number 402 on the profile itself or on any of its channels marks a drive.
        /// </summary>
        private static bool Contains402Profile(IEnumerable<DeviceTypeProfileType> profiles)
        {
            return profiles.Any(profile => profile.ProfileNo == 402 || profile.ChannelInfo.Get().Any(channel => channel.ProfileNo == 402));
        }

        /// <summary>
        /// Flags AdaptAutomatically on the ESI init commands for 0x1C32 sub-index 2 and for any
        /// sub-index of 0x60C2 or 0x6060. Missing data is created as empty CoEInitCmdData first.
        /// </summary>
        private static void SetSpecialCoeInitCmdsToAdaptAutomatically(DeviceType device)
        {
            foreach (var initCmd in device.Mailbox?.CoE?.InitCmd.Get() ?? Enumerable.Empty<KSCoEInitCommand>())
            {
                if ((initCmd.Index == 0x1C32 && initCmd.SubIndex == 2)
                    || initCmd.Index == 0x60C2
                    || initCmd.Index == 0x6060)
                {
                    if (initCmd.Data == null)
                        initCmd.Data = new CoEInitCmdData();

                    initCmd.Data.AdaptAutomatically = true;
                }
            }
        }

        /// <summary>
        /// The resolution object is fixed at 0x608F sub-index 1 with 32 bits. It is marked
        /// supported only if the dictionary mappings contain index 0x608F.
        /// </summary>
        private static void SetResolutionObject(KSDeviceInfo ks, DictionaryObjectMappings objectMappings)
        {
            ks.ResolutionObjectIndex = 0x608F;
            ks.ResolutionObjectSubIndex = 1;
            ks.ResolutionObjectBitLen = 32;

            ks.IsResolutionObjectSupported = objectMappings.IndexToDictionaryObjects.ContainsKey(0x608F);
        }

        /// <summary>
        /// The count is the larger of the slot count and the highest profile ChannelCount, and
        /// drives get at least 1. DefaultIfEmpty supplies one default profile so Max has a value
        /// when there are none. Example: 2 slots and a profile with ChannelCount 4 give 4.
        /// </summary>
        private static int GetChannelCount(bool isDrive, DeviceType device)
        {
            int slotCount = device.Slots?.Slot.Get().Count() ?? 0;
            int channelInfoCount = device.Profile.Get().DefaultIfEmpty(new DeviceTypeProfileType()).Max(profile => profile.ChannelCount);
            int maxOfSlotChannelProfileCount = Math.Max(slotCount, channelInfoCount);
            return isDrive ? Math.Max(1, maxOfSlotChannelProfileCount) : maxOfSlotChannelProfileCount;
        }
    }

    /// <summary>
    /// Reduces a possibly null CoE element to three flags. A null element or an unset flag reads as
    /// false.
    /// </summary>
    public struct CoEInfo
    {
        public CoEInfo(CoE coe)
        {
            PdoAssignSupported = coe?.PdoAssign == true;
            PdoConfigSupported = coe?.PdoConfig == true;
            CompleteAccess = coe?.CompleteAccess == true;
        }

        public bool PdoAssignSupported { get; }
        public bool PdoConfigSupported { get; }
        public bool CompleteAccess { get; }
    }

    public static class ModulePostProcessor
    {
        /// <summary>
        /// The output and input lengths are the sums of BitLen over every entry of the RxPdo and
        /// TxPdo lists respectively.
        /// </summary>
        public static void PostProcessModule(EtherCATInfo eactImport, ModuleType module)
        {
            module.VendorSpecific.KSModuleInfo = new KSModuleInfo();

            var isDrive = GetIsDrive(module.Profile);

            module.KS.IsDrive = isDrive;
            module.KS.DisplayName = DevicePostProcessor.GetDisplayName(module.Name, eactImport.Vendor.Name);
            module.KS.OutputLength = module.RxPdo.Get().SelectMany(pdo => pdo.Entry.Get()).Sum(entry => entry.BitLen);
            module.KS.InputLength = module.TxPdo.Get().SelectMany(pdo => pdo.Entry.Get()).Sum(entry => entry.BitLen);
        }

        /// <summary>
        /// A null profile or null channel info gives false instead of throwing.
        /// </summary>
        private static bool GetIsDrive(ProfileType profile)
        {
            return profile?.ProfileNo == 402 || profile?.ChannelInfo?.ProfileNo == 402;
        }
    }

    public static class ObjectIndexIncrementGetter
    {
        public const int DEFAULT_OBJ_IDX_INCREMENT = 0x800;

        /// <summary>
        /// Tries the ESI SlotIndexIncrement first, then a value measured from a multi-channel
        /// profile dictionary. After that it uses 0x800 when the drive has two or more slots, and
        /// otherwise 0. A 0 from any step moves on to the next.
        /// </summary>
        public static uint GetObjectIndexIncrementForDrive(DeviceType device)
        {
            var increment = GetObjectIndexIncrementFromESI(device);
            if (increment != 0)
                return increment;

            increment = CalculateObjectIndexIncrementByMultiChannelProfileDictionary(device);
            if (increment != 0)
                return increment;

            return (device.Slots?.Slot.Get().Count() ?? 0) >= 2 ? DEFAULT_OBJ_IDX_INCREMENT : 0u;
        }

        public static uint GetObjectIndexIncrementFromESI(DeviceType device)
        {
            return device.Slots?.SlotIndexIncrement ?? 0;
        }

        /// <summary>
        /// Returns the first non-zero increment among profiles with more than one channel. A null
        /// measurement counts as 0.
        /// </summary>
        public static uint CalculateObjectIndexIncrementByMultiChannelProfileDictionary(DeviceType device)
        {
            foreach (var profile in device.Profile.Get().Where(profile => profile.ChannelCount > 1))
            {
                var increment = CalculateObjectIndexIncrement(profile.Dictionary.Objects.Object.Get()) ?? 0;
                if (increment != 0) return increment;
            }

            return 0;
        }
        

        /// <summary>
        /// Measures from the first object at 0x6040 whose name matches "Control Word" through
        /// Utils.ContainsIgnoreCase to the next matching object. Example: 0x6040 then 0x6840 gives
        /// 0x800. Matches met before 0x6040 are ignored, and null is returned when either end is
        /// missing.
        /// </summary>
        private static uint? CalculateObjectIndexIncrement(IEnumerable<ObjectType> dictionaryObjs)
        {
            uint startIndex = 0;
            uint endIndex = 0;
            foreach (var obj in dictionaryObjs)
            {
                if (Utils.ContainsIgnoreCase(obj.Name, "Control Word"))
                {
                    if (startIndex == 0 && obj.Index.Index == 0x6040)
                    {
                        startIndex = obj.Index.Index;
                    }
                    else if (endIndex == 0 && startIndex != 0)
                    {
                        endIndex = obj.Index.Index;
                        break;
                    }
                }
            }

            if (startIndex == 0 || endIndex == 0)
                return null;

            // Subtracting as long and taking the absolute value keeps the result positive when the
            // second index lies below 0x6040. For example, 0x5840 gives 0x800 instead of wrapping
            // as uint.
            return (uint)Math.Abs((long)endIndex - startIndex);
        }
    }
}
