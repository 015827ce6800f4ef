/*
 * Wraps an IConfigScheduledProcess as a bindable view model. Each configuration setter
 * (Parameters, the two MSpace sizes, IdealProcessor, AffinityMask) writes to BaseProcess first. It
 * updates its own field and raises PropertyChanged only when that write succeeds, and it shows any
 * exception instead of rethrowing it. Display properties such as DetailInfo, AffinityString,
 * IdealProcessorDisplay, WarningVisibility and NameMargin are derived from those settings inside
 * their setters. AffinityString and IdealProcessorDisplay parse user text back into AffinityMask
 * and IdealProcessor. When the scheduled tasks have been rebuilt and both settings are out of
 * range for the processor layout, these two setters re-add the process through TaskListManager
 * with the other setting reset to 0. BaseProcess must be assigned before any forwarding setter
 * runs, because each of them reads it first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;

namespace RTX64TaskManager
{
    public class ConfigScheduledProcess : IConfigScheduledProcess, INotifyPropertyChanged
    {
        /// <summary>
        /// Position of this process in the scheduled list. AffinityString and IdealProcessorDisplay
        /// pass it to RemoveScheduledProcess and AddScheduledProcess, so the re-added entry keeps
        /// the same slot.
        /// </summary>
        private uint _orderId;
        public uint OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        /// <summary>
        /// Number of bits in the ulong affinity mask, so ToAffinityCores tests cores 0 to 63.
        /// </summary>
        private const int MaxCores = 64;

        /// <summary>
        /// Converts a bitmask to a core number string in the format (5,8,13).
        /// </summary>
        /// <returns>The string containing the core numbers in parentheses as described above</returns>
        private static string ToAffinityCores(ulong mask)
        {
            // Sized for the worst case of all 64 bits set; count tracks how many slots are
            // actually filled.
            string[] numberStrings = new string[MaxCores];
            int count = 0;

            for (int i = 0; i < MaxCores; i++)
            {
                if ((mask & (1UL << i)) != 0UL)
                    numberStrings[count++] = i.ToString();
            }

            // Example: mask 0x2120 (bits 5, 8 and 13) gives "(5,8,13)". Mask 0 gives "()", which
            // the AffinityString setter treats as the empty mask.
            return "(" + string.Join(",", numberStrings, 0, count) + ")";
        }

        IConfigScheduledProcess _baseProcess;
        /// <summary>
        /// Underlying configuration entry. The setters of Parameters, MSpaceInitialSize,
        /// MSpaceExpandSize, IdealProcessor and AffinityMask write to it before caching a value
        /// locally, and SetNewOrder forwards to it.
        /// </summary>
        internal IConfigScheduledProcess BaseProcess
        {
            get => _baseProcess;
            set
            {
                _baseProcess = value;
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The warning icon starts hidden until Valid or WarningVisibility is set.
        /// </summary>
        Visibility _warningVisibility = Visibility.Hidden;


        /// <summary>
        /// Shows the warning when a nonzero initial MSpace size is configured while the Subsystem
        /// reports local memory disabled. A new Subsystem is opened and disposed on every read.
        /// Assigning any value only raises PropertyChanged, which makes bindings read the getter
        /// again.
        /// </summary>
        public Visibility LocalMemoryWarningVisibilityMSpaceInitial
        {
            get
            {
                Visibility Result = Visibility.Collapsed;
                var SS = new Subsystem();
                try
                {
                    Result = !SS.EnableLocalMemory && MSpaceInitialSize != 0 ? 
                        Visibility.Visible : 
                        Visibility.Collapsed;
                }
                finally
                {
                    SS.Dispose();
                }
                return Result;
            }
            set
            {
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Same check as the initial-size warning, applied to MSpaceExpandSize.
        /// </summary>
        public Visibility LocalMemoryWarningVisibilityMSpaceExpand
        {
            get
            {
                Visibility Result = Visibility.Collapsed;
                var SS = new Subsystem();
                try
                {
                    Result = !SS.EnableLocalMemory && MSpaceExpandSize != 0 ? 
                        Visibility.Visible : 
                        Visibility.Collapsed;
                }
                finally
                {
                    SS.Dispose();
                }
                return Result;
            }
            set
            {
                OnNotifyPropertyChanged();
            }
        }
        string _detailInfo;
        public string DetailInfo
        {
            get => _detailInfo;
            set
            {
                _detailInfo = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// List and text displays of this object show the file name followed by its parameters.
        /// </summary>
        public override string ToString()
        {
            return DetailInfo;
        }

        object _processImageSource;

        public object ProcessImageSource
        {
            get => _processImageSource;
            set
            {
                _processImageSource = value;
                OnNotifyPropertyChanged();
            }
        }

        object _warningImageSource;

        public object WarningImageSource
        {
            get => _warningImageSource;
            set
            {
                _warningImageSource = value;
                OnNotifyPropertyChanged();
            }
        }

        Visibility _dragImageVisibility;

        public Visibility DragImageVisibility
        {
            get => _dragImageVisibility;
            set
            {
                _dragImageVisibility = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _showDrag;

        /// <summary>
        /// Setting ShowDrag also drives DragImageVisibility. False maps to Hidden rather than
        /// Collapsed, so the image keeps its layout space.
        /// </summary>
        public bool ShowDrag
        {
            get => _showDrag;
            set
            {
                _showDrag = value;
                OnNotifyPropertyChanged();
                DragImageVisibility = _showDrag ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility WarningVisibility
        {
            get => _warningVisibility;
            set
            {
                _warningVisibility = value;
                OnNotifyPropertyChanged();
            }
        }

        private Thickness _nameMargin;

        public Thickness NameMargin
        {
            get => _nameMargin;
            set
            {
                _nameMargin = value;
                OnNotifyPropertyChanged();
            }
        }

        string _warningToolTip;

        public string WarningToolTip
        {
            get => _warningToolTip;
            set
            {
                _warningToolTip = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _valid;

        /// <summary>
        /// An invalid process shows the warning icon. A valid one hides it and moves the name left
        /// with a -30 left margin.
        /// </summary>
        public bool Valid
        {
            get => _valid;
            set
            {
                _valid = value;
                OnNotifyPropertyChanged();
                WarningVisibility = _valid ? Visibility.Hidden : Visibility.Visible;
                NameMargin = new Thickness(_valid ? -30 : 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Shown by LocalMemoryString until something assigns it.
        /// </summary>
        string _localMemoryString = "Windows";

        /// <summary>
        /// Only cached locally and never written to BaseProcess. DetailInfo is rebuilt as the file
        /// name, a space, then the parameters.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnNotifyPropertyChanged();
                DetailInfo = _fileName + " " + _parameters;

            }
        }

        public string Parameters
        {
            get => _parameters;
            set
            {
                // The comparison ignores case. A change in letter case alone is therefore not
                // written to BaseProcess, but it is still stored locally and shown.
                if(string.Compare(BaseProcess.Parameters, value, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    try
                    {
                        BaseProcess.Parameters = value;
                    }catch(Exception ex)
                    {
                        // On failure the local value and DetailInfo keep their old contents, and
                        // no change notification is raised.
                        Rtx64Exception.DisplayException(ex);
                        return;
                    }

                }


                _parameters = value;
                OnNotifyPropertyChanged();
                DetailInfo = _fileName + " " + _parameters;

            }
        }

        public string LocalMemoryString
        {
            get => _localMemoryString;
            set
            {
                _localMemoryString = value;
                OnNotifyPropertyChanged();
            }
        }



        string _fileName;
        string _parameters;
        uint _mSpaceInitialSize;

        public uint MSpaceInitialSize
        {
            get => _mSpaceInitialSize;
            set
            {
                // Writes through to BaseProcess only when its value differs. The local field is
                // updated in either case unless that write throws.
                if(BaseProcess.MSpaceInitialSize != value)
                {
                    try
                    {
                        BaseProcess.MSpaceInitialSize = value;
                    }
                    catch (RTX64Win32Exception rtx)
                    {
                        // Error codes the subsystem defines itself get their own message. Other
                        // codes get the exception text plus the Windows system message that
                        // Win32Exception produces for that code.
                        if (RTX64Exception.IsCustomError(rtx.ErrorCode))
                        {
                            Rtx64Exception.DisplayException(RTX64Exception.GetCustomErrorMessage(rtx.ErrorCode) ?? "");
                        }
                        else
                        {
                            var w32 = new System.ComponentModel.Win32Exception(rtx.ErrorCode);
                            Rtx64Exception.DisplayException(new Exception(rtx.Message + " \n" + w32.Message));
                        }
                        // Returning here leaves the local size unchanged, so a binding that reads
                        // it back sees the previous value.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Rtx64Exception.DisplayException(ex);
                        return;
                    }
                }

                _mSpaceInitialSize = value;
                OnNotifyPropertyChanged();
            }
        }

        uint _mSpaceExpandSize;

        public uint MSpaceExpandSize
        {
            get => _mSpaceExpandSize;
            set
            {
                // Same write-through and error reporting as MSpaceInitialSize.
                if(BaseProcess.MSpaceExpandSize != value)
                {
                    try
                    {
                        BaseProcess.MSpaceExpandSize = value;
                    }
                    catch (RTX64Win32Exception rtx)
                    {
                        if (RTX64Exception.IsCustomError(rtx.ErrorCode))
                        {
                            Rtx64Exception.DisplayException(RTX64Exception.GetCustomErrorMessage(rtx.ErrorCode) ??"");
                        }
                        else
                        {
                            var w32 = new System.ComponentModel.Win32Exception(rtx.ErrorCode);
                            Rtx64Exception.DisplayException(new Exception(rtx.Message + " \n" + w32.Message));
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        Rtx64Exception.DisplayException(ex);
                        return;
                    }
                }
                _mSpaceExpandSize = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Returns true only when both the ideal processor and the affinity mask fall outside the
        /// real-time processors; the out parameters report each check separately. Real-time
        /// processors are numbered after the Windows ones. For example, with 2 Windows processors
        /// and 2 requested RTSS processors, valid ideal processors are 2 and 3.
        /// </summary>
        private bool IdealProcessorAndAffinityMaskAreInvalid(out bool idealProcessorIsValid, out bool affinityMaskIsValid)
        {
            idealProcessorIsValid = false;
            using (var ss = new Subsystem())
            {
                // Zero is accepted as the default ideal processor without any range check.
                if (IdealProcessor == 0)
                {
                    idealProcessorIsValid = true;
                }
                else
                {
                    if (IdealProcessor >= ss.WindowsProcessors &&
                        IdealProcessor < (ss.RtssProcessorsRequested + ss.WindowsProcessors))
                    {
                        idealProcessorIsValid = true;
                    }
                }

                uint windowsProcessorCount = ss.WindowsProcessors;
                uint realtimeProcessorCount = ss.RtssProcessorsRequested + ss.WindowsProcessors;

                ulong realtimeProcessorBitMask = 0;

                // Example: WindowsProcessors 2 and RtssProcessorsRequested 2 set bits 2 and 3,
                // giving 0xC.
                for (int cpu = (int)windowsProcessorCount; cpu < realtimeProcessorCount; cpu++)
                {
                    realtimeProcessorBitMask |= (1UL << cpu);
                }

                // Valid when no bit lies outside the real-time processors, so a mask of 0 always
                // passes this check.
                affinityMaskIsValid = ((AffinityMask & realtimeProcessorBitMask) == AffinityMask);
            }
            // Reports invalid only when both checks fail; one valid setting is enough to return
            // false.
            return !idealProcessorIsValid && !affinityMaskIsValid;
        }
        uint _idealProcessor;

        public uint IdealProcessor
        {
            get => _idealProcessor;
            set
            {
                if(BaseProcess.IdealProcessor != value)
                {
                    try
                    {
                        BaseProcess.IdealProcessor = value;
                    }
                    catch (Exception ex)
                    {
                        // Restores the display text to the previous processor, empty for 0.
                        // Re-entering the IdealProcessorDisplay setter finds that value already in
                        // place and does not assign IdealProcessor again.
                        IdealProcessorDisplay = _idealProcessor > 0 ? _idealProcessor.ToString() : "";
                        Rtx64Exception.DisplayException(ex);
                        return;
                    }
                }
                _idealProcessor = value;
                // "Default" does not parse as a number, so the IdealProcessorDisplay setter
                // returns without touching IdealProcessor.
                IdealProcessorDisplay = value > 0 ? _idealProcessor.ToString() : "Default";                
                OnNotifyPropertyChanged();

            }
        }
        ulong _affinityMask;

        public ulong AffinityMask
        {
            get => _affinityMask;
            set
            {
                // Same write-through pattern. After success AffinityString is refreshed from the
                // new mask; after a failure it is refreshed from the old mask, so the shown text
                // reverts.
                if(BaseProcess.AffinityMask != value)
                {
                    try
                    {
                        BaseProcess.AffinityMask = value;
                    }
                    catch (Exception ex)
                    {
                        AffinityString = ToAffinityCores(_affinityMask);
                        Rtx64Exception.DisplayException(ex);
                        return;
                    }
                }

                _affinityMask = value;
                OnNotifyPropertyChanged();
                // The formatted string parses back to the same mask, so the AffinityString setter
                // finds it equal and does not assign AffinityMask again.
                AffinityString = ToAffinityCores(_affinityMask);
            }
        }

        uint _processId;

        /// <summary>
        /// Only cached here; nothing in this class writes it to BaseProcess.
        /// </summary>
        public uint ProcessID
        {
            get => _processId;
            set
            {
                _processId = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter notifies for
        /// itself.
        /// </summary>
        private void OnNotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Deleting through this wrapper is not supported; callers get NotSupportedException.
        /// </summary>
        public void Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forwards the new position to BaseProcess; the local OrderId is not changed here.
        /// </summary>
        public void SetNewOrder(int order)
        {
            BaseProcess.SetNewOrder(order);
        }

        string _affinityString;

        public string AffinityString
        {
            get =>  _affinityString;
            set
            {
                // Text identical to the stored string is ignored.
                if(_affinityString == value)
                {
                    return;
                }
                try
                {
                    //Zero means everywhere or nowhere
                    if(string.IsNullOrWhiteSpace(value) || string.Compare(value, "()", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // Blank text or "()" clears the mask, and the stored text becomes empty
                        // rather than "()".
                        if(AffinityMask != 0)
                            AffinityMask = 0;
 
                        _affinityString = "";
                        OnNotifyPropertyChanged();
                        return;
                    }
                    // Accepts one or more decimal numbers separated by commas inside parentheses,
                    // with spaces allowed around them, for example "( 5, 8,13 )".
                    var nre = new Regex(@"^\( *([0-9]+ *, *)*[0-9]+ *\)$");
                    string maskStr = value.Trim();
                    var match = nre.Match(maskStr);
                    if (!match.Success)
                    {
                        throw new Exception("Invalid Affinity Mask");
                    }

                    // Splitting on parentheses, commas and spaces leaves only the digit runs that
                    // the regex allowed.
                    string[] tokens = maskStr.Split(new char[] { '(', ')', ',' , ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if(tokens.Length < 0)
                    {
                        throw new Exception("Invalid Affinity Mask");
                    }

                    ulong UIntValue = 0;

                    foreach(string token in tokens)
                    {
                        int cpu = 0;
                        if (!int.TryParse(token, out cpu))
                        {
                            throw new Exception("Invalid Affinity Mask");
                        }

                        // A core listed twice is rejected, so "(3,3)" fails instead of collapsing
                        // to one bit.
                        if( (UIntValue & (1UL << cpu)) != 0)
                        {
                            throw new Exception("Invalid Affinity Mask");
                        }
                        // Example: "(1,3)" builds binary 1010, which is 10.
                        UIntValue |= (1UL << cpu);

                    }

                    //value is new affinity mask
                    //ScheduledTask has already been rebuilt because we have been moved
                    //to a working timed context, the processor ideal and affinity mask are invalid
                    //our IdealProcesser or AffinityMask will get set to a known valid state. Fix the
                    //one that was not specifically set by the user. 
                    if (MainWindow.ScheduledTaskHaveBeenRebuilt)
                    {
                        bool idp, amp;
                        // Taken only when the current ideal processor and mask are both out of
                        // range for the processor layout.
                        if (IdealProcessorAndAffinityMaskAreInvalid(out idp, out amp))
                        {
                            var currentMask = _affinityMask;
                            // The parsed mask is placed in the field directly, bypassing
                            // BaseProcess, only to test whether it makes the pair valid.
                            _affinityMask = UIntValue;
                            if (IdealProcessorAndAffinityMaskAreInvalid(out idp, out amp))
                            {
                                // If both settings are still invalid, the old mask is restored and
                                // the edit is dropped without a message or a notification.
                                _affinityMask = currentMask;
                                return;
                            }

                            //Set the Process Affinity Mask
                            TaskListManager.ConfigSubsystem.RemoveScheduledProcess((int)OrderId);
                            // The entry is re-created at the same OrderId with the new mask and an
                            // ideal processor of 0. The task lists are then rebuilt and the user
                            // is told that the ideal processor was reset.
                            TaskListManager.ConfigSubsystem.AddScheduledProcess(FileName,
                                                           Parameters,
                                                           0,
                                                           (ulong)UIntValue,
                                                           MSpaceInitialSize,
                                                           MSpaceExpandSize,
                                                           (int)OrderId);
                            MainWindow.RebuildScheduledTasks();

                            Rtx64Exception.DisplayException("The " + MainWindow.This.Title +
                                " has set the Ideal processor to the default to support the current processor configuration.");


                            return;
                        }
                    }

                    // Assigning through the AffinityMask setter writes to BaseProcess, and that
                    // setter reports its own errors instead of throwing here.
                    if (AffinityMask != UIntValue)
                        AffinityMask = UIntValue;

                    //If we are still the same value then we did not throw an exception when we 
                    //try to set the affinity mask on the RTX64 system
                    if(AffinityMask == UIntValue)
                    {
                        // The normalized form is stored, so "( 8 , 5 )" is kept as "(5,8)".
                        _affinityString = ToAffinityCores(UIntValue);
                    }

                }catch(Exception ex)
                {
                    // Errors from the regex, token and duplicate checks end up here, and the
                    // stored text is left as it was.
                    Rtx64Exception.DisplayException(ex);
                    return;
                }

                OnNotifyPropertyChanged();
            }
        }

        string _idealProcessorDisplay;

        public string IdealProcessorDisplay
        {
            get => _idealProcessorDisplay;
            set
            {
                // The text is stored and announced before parsing, so an unparsable entry stays
                // visible while IdealProcessor is unchanged.
                _idealProcessorDisplay = value;
                OnNotifyPropertyChanged();
                // Blank text resets IdealProcessor to 0, the default.
                if (string.IsNullOrWhiteSpace(value))
                {
                    if(IdealProcessor != 0)
                        IdealProcessor = 0;
                    return;
                }
                uint intVal;
                // Text that is not an unsigned number stays as display text only. This is also how
                // "Default" is ignored.
                if (!uint.TryParse(value, out intVal))
                {
                    return;
                }

                bool idp, amp;
                // Mirrors the AffinityString recovery. The typed processor goes into the field
                // directly to test it and is kept only if it makes the pair valid. The entry is
                // then re-added with the affinity mask reset to 0.
                if (MainWindow.ScheduledTaskHaveBeenRebuilt && IdealProcessorAndAffinityMaskAreInvalid(out idp, out amp))
                {

                    var backup = _idealProcessor;
                    _idealProcessor = intVal;

                    if (IdealProcessorAndAffinityMaskAreInvalid(out idp, out amp))
                    {
                        _idealProcessor = backup;
                        return;
                    }

                    //Set the Process Affinity Mask
                    TaskListManager.ConfigSubsystem.RemoveScheduledProcess((int)OrderId);
                    TaskListManager.ConfigSubsystem.AddScheduledProcess(FileName,
                                                   Parameters,
                                                   (uint)(idp ? IdealProcessor : 0) ,
                                                   0,
                                                   MSpaceInitialSize,
                                                   MSpaceExpandSize,
                                                   (int)OrderId);
                    MainWindow.RebuildScheduledTasks();

                    Rtx64Exception.DisplayException("The " + MainWindow.This.Title +
                        " has set the Affinity mask to the default to support the current processor configuration.");
                    return;
                }

                // Assigning through IdealProcessor writes to BaseProcess and then sets this
                // display text again to the same number.
                if (!intVal.Equals(IdealProcessor))
                    IdealProcessor = intVal;
            }
        }

    }
}
