/*
 * Two WPF tab controls, one for PDO settings and one for device properties, bind their XAML to
 * their own properties and edit device settings. Most setters call OnNotifyPropertyChanging before
 * writing their field: it raises PropertyChanging, hands an UndoElement with the control, property
 * name and new value to UndoRedo.UndoPush, and marks the hosting MainWindow dirty.
 * OnNotifyPropertyChanged then raises PropertyChanged. The host window is found only when the
 * control is loaded, so changes made before that notify and record undo but never set Dirty. Some
 * setters also change other properties: the channel count sets the slot settings, and the clock
 * name and AssignActivate keep each other in step. Some of these chained updates run with
 * UndoRedo.Enabled switched off.
 */
using ESIBase;
using ESIParser;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for PDOTabUserControl.xaml
    /// </summary>
    public partial class PDOTabUserControl : System.Windows.Controls.UserControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Host window, set in UserControl_Loaded. It stays null until then, or when the control is
        /// not inside a MainWindow, and while it is null no change marks the window dirty.
        /// </summary>
        private MainWindow container;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the calling property, whose name CallerMemberName supplies,
        /// so bindings refresh, then flags the host window as having unsaved changes. The handler
        /// is copied to a local first, so a subscriber removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
            if (container != null)
                container.Dirty = true;
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Called at the start of a setter, before the backing field is written, so the UndoElement
        /// built here is created while the old value is still in place. newValue is the value about
        /// to be stored and propertyName is the setter's name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanging(object newValue = null, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
            // Records the pending change with UndoRedo on each call, even from setters that have
            // switched UndoRedo.Enabled off around it.
            UndoRedo.UndoPush(new UndoElement(this, propertyName, newValue));
            if (container != null)
                container.Dirty = true;
        }

        /// <summary>
        /// IsDevice is set without OnNotifyPropertyChanging, so a change to it only notifies
        /// bindings and marks the window dirty; no UndoElement is pushed.
        /// </summary>
        bool _isDevice = false;
        public bool IsDevice
        {
            get { return _isDevice; }
            set
            {
                _isDevice = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _IsDrive = false;
        public bool IsDrive
        {
            get { return _IsDrive; }
            set
            {
                // The drive flag and any HasSlots reset it triggers run between UndoRedo.Enabled =
                // false and true. The chained change therefore happens in the same disabled span
                // as this property's own undo push.
                UndoRedo.Enabled = false;
                OnNotifyPropertyChanging(value);
                _IsDrive = value;
                OnNotifyPropertyChanged();
                // Turning the drive off forces HasSlots off. Turning it on leaves HasSlots as it
                // is, because the DriveChannels setter is what switches slots on.
                if (_IsDrive == false)
                {
                    HasSlots = false;
                }
                UndoRedo.Enabled = true;
            }
        }

        bool _HasSlots = false;
        public bool HasSlots
        {
            get { return _HasSlots; }
            set
            {
                OnNotifyPropertyChanging(value);
                _HasSlots = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The slot increments are kept as text. DriveChannels either fills them with #x-prefixed
        /// defaults or clears them to empty strings.
        /// </summary>
        string _SlotIndexIncrement;
        public string SlotIndexIncrement
        {
            get { return _SlotIndexIncrement; }
            set
            {
                OnNotifyPropertyChanging(value);
                _SlotIndexIncrement = value;
                OnNotifyPropertyChanged();
            }
        }

        string _SlotPDOIncrement;
        public string SlotPDOIncrement
        {
            get { return _SlotPDOIncrement; }
            set
            {
                OnNotifyPropertyChanging(value);
                _SlotPDOIncrement = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Channel count as typed text. The setter reads it with ReadHexDecValue and uses the
        /// result to switch the slot settings.
        /// </summary>
        string _DriveChannels;
        public string DriveChannels
        {
            get { return _DriveChannels; }
            set
            {
                // Undo is switched off for the whole update, including the nested HasSlots and
                // increment setters it may call.
                UndoRedo.Enabled = false;
                OnNotifyPropertyChanging(value);
                _DriveChannels = value;
                // The field is stored before the slot checks run, so the new text is already in
                // place when the nested setters raise their notifications.
                var channels = value.ReadHexDecValue();
                // Example: with slots on, entering "1" gives channels = 1, so HasSlots goes false
                // and both increments become empty strings. A result of zero or less does the
                // same.
                if (channels <= 1 && HasSlots == true)
                {
                    HasSlots = false;
                    SlotIndexIncrement = "";
                    SlotPDOIncrement = "";
                }
                // Example: with slots off, entering "2" gives channels = 2, so HasSlots goes true
                // and the increments get the defaults #x10 for the PDO and #x800 for the index.
                // When HasSlots already matches the channel count, neither branch runs and
                // increments the user typed are kept.
                if (channels > 1 && HasSlots == false)
                {
                    HasSlots = true;
                    SlotPDOIncrement = "#x10";
                    SlotIndexIncrement = "#x800";
                }
                // PropertyChanged for DriveChannels is raised only after the dependent slot
                // properties have been updated.
                OnNotifyPropertyChanged();
                UndoRedo.Enabled = true;
            }
        }

        /// <summary>
        /// Stored as a number and here only passed through the undo and notification calls.
        /// </summary>
        int _PDOType = 0;
        public int PDOType
        {
            get { return _PDOType; }
            set
            {
                OnNotifyPropertyChanging(value);
                _PDOType = value;
                OnNotifyPropertyChanged();
            }
        }

        public PDOTabUserControl()
        {
            InitializeComponent();
            // The control binds to its own properties, so XAML bindings resolve against this
            // instance.
            this.DataContext = this;
        }

        /// <summary>
        /// Shows one of the three PDO panels for the selected assignment type. The work runs
        /// through the sender's StartTaskSafeExcuteActionSync helper, which is awaited.
        /// </summary>
        private async void PDOAssignmentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await sender.StartTaskSafeExcuteActionSync(() =>
            {
                // All three panels are collapsed first, so an index outside 0 to 2, such as -1
                // when nothing is selected, leaves none of them visible.
                PDOAssignContainer.Visibility = Visibility.Collapsed;
                PDOConfigContainer.Visibility = Visibility.Collapsed;
                PDOStaticContainer.Visibility = Visibility.Collapsed;
                // Index 0 shows the configuration panel, 1 the assignment panel and 2 the static
                // panel.
                switch (PDOAssignmentType.SelectedIndex)
                {
                    case 0:
                        PDOConfigContainer.Visibility = Visibility.Visible;
                        break;
                    case 1:
                        PDOAssignContainer.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        PDOStaticContainer.Visibility = Visibility.Visible;
                        break;
                }
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns the window that hosts the control. The as cast leaves container
            // null when that window is not a MainWindow, and Dirty updates then do not happen.
            container = System.Windows.Window.GetWindow(this) as MainWindow;
            if (PDOAssignmentType.SelectedIndex < 0)
            {
                // When nothing is selected yet, selecting the first item raises SelectionChanged,
                // which shows the configuration panel on first load.
                PDOAssignmentType.SelectedIndex = 0;
            }
        }
    }

    /// <summary>
    /// Interaction logic for PropertiesTabUserControl.xaml
    /// </summary>
    public partial class PropertiesTabUserControl : System.Windows.Controls.UserControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Same role as in the PDO tab: set on load and used only to raise Dirty.
        /// </summary>
        private MainWindow container;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
            if (container != null)
                container.Dirty = true;
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// As in the PDO tab, this pushes an UndoElement for this control before each field write,
        /// so undo entries name this class's properties.
        /// </summary>
        protected virtual void OnNotifyPropertyChanging(object newValue = null, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
            UndoRedo.UndoPush(new UndoElement(this, propertyName, newValue));
            if (container != null)
                container.Dirty = true;
        }

        private bool _LrdLwrForbidden = false;
        public bool LrdLwrForbidden
        {
            get { return _LrdLwrForbidden; }
            set
            {
                OnNotifyPropertyChanging(value);
                _LrdLwrForbidden = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Choices for the physics combo box. The trailing empty string lets the field be blank,
        /// and PhyicsType appends any value it receives that is not already listed.
        /// </summary>
        private ObservableCollection<string> _PhysicsTypes = new ObservableCollection<string>() { "YY", "YKY", "KK", "" };
        public ObservableCollection<string> PhysicsTypes
        {
            get { return _PhysicsTypes; }
            set
            {
                OnNotifyPropertyChanging(value);
                _PhysicsTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Maps PDI type codes to display text. The constructor copies the values into PDITypes;
        /// this class does not read the keys.
        /// </summary>
        public readonly Dictionary<byte, string> PdiLookUp = new Dictionary<byte, string>()
        {
            { 0x00, "Interface deactivated (no PDI)" },
            { 0x01,"4 Digital Input" },
            { 0x02,"4 Digital Output" },
            { 0x03,"2 Digital Input and 2 Digital Output" },
            { 0x04,"Digital I/O" },
            { 0x05,"SPI Slave" },
            { 0x07,"EtherCAT Bridge (port 3)" },
            { 0x08,"16 Bit asynchronous Microcontroller interface" },
            { 0x09,"8 Bit asynchronous Microcontroller interface" },
            { 0x0A,"16 Bit synchronous Microcontroller interface" },
            { 0x0B,"8 Bit synchronous Microcontroller interface" },
            { 0x0C,"16 Bit multiplexed asynchronous Microcontroller interface" },
            { 0x0D,"8 Bit multiplexed asynchronous Microcontroller interface" },
            { 0x10, "32 Digital Input and 0 Digital Output" },
            { 0x11, "24 Digital Input and 8 Digital Output" },
            { 0x12, "16 Digital Input and 16 Digital Output" },
            { 0x13, "8 Digital Input and 24 Digital Output" },
            { 0x14, "0 Digital Input and 32 Digital Output" },
            { 0x80, "On-chip bus" },
        };

        /// <summary>
        /// Filled from PdiLookUp in the constructor and extended by the PDIType setter, so the
        /// combo box can show any value assigned to PDIType.
        /// </summary>
        ObservableCollection<string> _PDITypes = new ObservableCollection<string>();
        public ObservableCollection<string> PDITypes
        {
            get { return _PDITypes; }
            set
            {
                OnNotifyPropertyChanging(value);
                _PDITypes = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _inputEnable = false;
        public bool InputEnable
        {
            get { return _inputEnable; }
            set
            {
                OnNotifyPropertyChanging(value);
                _inputEnable = value;
                // The first time inputs are enabled, the Inputs button's Tag gets a DeviceTypeSm
                // with a fixed default control byte and start address. Disabling keeps the Tag, so
                // edits made through EditSyncManager survive turning the checkbox off and on
                // again.
                if (value == true && Inputs.Tag == null)
                {
                    Inputs.Tag = new DeviceTypeSm { ControlByte = 32, StartAddress = 7168 };
                }
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Summary text for the input sync manager. Initialize resets it to this text, and
        /// EditButton_Click rebuilds it from the edited address and flags.
        /// </summary>
        string _inputAddressFlags = "Input: Address #x0000, Flags #x00";
        public string InputAddressFlags
        {
            get { return _inputAddressFlags; }
            set
            {
                OnNotifyPropertyChanging(value);
                _inputAddressFlags = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _outputEnable = false;
        public bool OutputEnable
        {
            get { return _outputEnable; }
            set
            {
                OnNotifyPropertyChanging(value);
                _outputEnable = value;
                // Same one-time seeding as InputEnable, for the Outputs button with its own
                // default values.
                if (value == true && Outputs.Tag == null)
                {
                    Outputs.Tag = new DeviceTypeSm { ControlByte = 100, StartAddress = 6144 };
                }
                OnNotifyPropertyChanged();
            }
        }

        string _outputAddressFlags = "Output: Address #x0000, Flags #x00";
        public string OutputAddressFlags
        {
            get { return _outputAddressFlags; }
            set
            {
                OnNotifyPropertyChanging(value);
                _outputAddressFlags = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _mbInputEnable = false;
        public bool MbInputEnable
        {
            get { return _mbInputEnable; }
            set
            {
                OnNotifyPropertyChanging(value);
                _mbInputEnable = value;
                // Same one-time seeding for the mailbox-in button's Tag.
                if (value == true && MBoxIn.Tag == null)
                {
                    MBoxIn.Tag = new DeviceTypeSm { ControlByte = 34, StartAddress = 5120 };
                }
                OnNotifyPropertyChanged();
            }
        }

        string _mbInputAddressFlags = "Mailbox input: Address #x0000, Flags #x00";
        public string MbInputAddressFlags
        {
            get { return _mbInputAddressFlags; }
            set
            {
                _mbInputAddressFlags = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _mbOutputEnable = false;
        public bool MbOutputEnable
        {
            get { return _mbOutputEnable; }
            set
            {
                OnNotifyPropertyChanging(value);
                _mbOutputEnable = value;
                // Same one-time seeding for the mailbox-out button's Tag.
                if (value == true && MBoxOut.Tag == null)
                {
                    MBoxOut.Tag = new DeviceTypeSm { ControlByte = 38, StartAddress = 4096 };
                }
                OnNotifyPropertyChanged();
            }
        }

        string _mbOutputAddressFlags = "Mailbox output: Address #x0000, Flags #x00";
        public string MbOutputAddressFlags
        {
            get { return _mbOutputAddressFlags; }
            set
            {
                OnNotifyPropertyChanging(value);
                _mbOutputAddressFlags = value;
                OnNotifyPropertyChanged();
            }
        }

        public PropertiesTabUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
            // PDITypes is filled through the collection itself rather than its setter, so
            // construction pushes no undo entry and marks nothing dirty.
            foreach (var item in PdiLookUp.Values)
            {
                PDITypes.Add(item);
            }
        }

        string _pdiType;
        public string PDIType
        {
            get { return _pdiType; }
            set
            {
                OnNotifyPropertyChanging(value);

                // A PDI type that is not already listed is appended before it is stored, so the
                // bound list contains the current value and no duplicates are added. The empty
                // string from Initialize is added this way the first time.
                if (!PDITypes.Contains(value))
                {
                    PDITypes.Add(value);
                }
                _pdiType = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Named forms of the four AssignActivate values that ClockTypeFromString and
        /// StringFromClockType translate to and from display text.
        /// </summary>
        public enum DistributedClockType
        {
            None = 0x0000,
            Sync0 = 0x0300,
            Sync1 = 0x0500,
            Sync0And7 = 0x0700
        }

        uint _AssignActivate = 0x0000;
        public uint AssignActivate
        {
            get { return _AssignActivate; }
            set
            {
                // This inequality check stops the mutual updates with DistributedClock: assigning
                // the same value again does nothing, not even an undo push.
                if (_AssignActivate != value)
                {
                    UndoRedo.Enabled = false;
                    OnNotifyPropertyChanging(value);
                    _AssignActivate = value;
                    OnNotifyPropertyChanged();
                    UndoRedo.Enabled = true;
                    // Only values that have a display name update DistributedClock. Example:
                    // 0x0500 sets "Sync 1", whose setter maps back to 0x0500 and stops here;
                    // 0x0100 is stored but leaves DistributedClock unchanged.
                    string temp;
                    if (StringFromClockType.TryGetValue(value, out temp))
                        DistributedClock = temp;
                }
            }
        }

        /// <summary>
        /// ClockTypeFromString and StringFromClockType hold the same four pairs in opposite
        /// directions. A value added to one must also go into the other and into
        /// DistributedClockTypes for the round trip to hold.
        /// </summary>
        private Dictionary<string, uint> ClockTypeFromString = new Dictionary<string, uint>()
        {
            {"No clock",0x0000 },
            {"Sync 0", 0x0300 },
            {"Sync 1", 0x0500 },
            {"Sync 0 & 1", 0x0700 }
        };

        private Dictionary<uint, string> StringFromClockType = new Dictionary<uint, string>()
        {
            {0x0000,"No clock" },
            {0x0300,"Sync 0" },
            {0x0500,"Sync 1" },
            {0x0700, "Sync 0 & 1" }
        };

        /// <summary>
        /// Display list for the clock combo box, matching the keys of ClockTypeFromString.
        /// </summary>
        private ObservableCollection<string> _DistributedClockTypes = new ObservableCollection<string>()
        {
            "No clock",
            "Sync 0",
            "Sync 1",
            "Sync 0 & 1"
        };
        public ObservableCollection<string> DistributedClockTypes
        {
            get { return _DistributedClockTypes; }
            set
            {
                OnNotifyPropertyChanging(value);
                _DistributedClockTypes = value;
                OnNotifyPropertyChanged();
            }
        }

        string _DistributedClock;
        public string DistributedClock
        {
            get { return _DistributedClock; }
            set
            {
                // Case-sensitive comparison. An equal string returns at once, which ends the round
                // trip started from AssignActivate. Two nulls compare equal, so setting null over
                // null is ignored.
                if (string.Compare(value, _DistributedClock, false) != 0)
                {
                    OnNotifyPropertyChanging(value);
                    _DistributedClock = value;
                    OnNotifyPropertyChanged();
                    uint temp;
                    // TryGetValue leaves temp at 0 for an unknown name. Example: setting "foo"
                    // while AssignActivate is 0x0300 stores "foo" and drops AssignActivate to 0,
                    // and that setter writes "No clock" back here; if AssignActivate was already
                    // 0, the text stays "foo". A null value that passes the comparison reaches
                    // TryGetValue, which throws ArgumentNullException.
                    ClockTypeFromString.TryGetValue(value, out temp);
                    AssignActivate = temp;
                }
            }
        }

        string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                OnNotifyPropertyChanging(value);
                _displayName = value;
                OnNotifyPropertyChanged();
            }
        }

        string _physicsType;
        public string PhyicsType
        {
            get { return _physicsType; }
            set
            {
                OnNotifyPropertyChanging(value);

                // Unlisted values are appended to PhysicsTypes first so the combo box can display
                // them.
                if (!PhysicsTypes.Contains(value))
                {
                    PhysicsTypes.Add(value);
                }
                _physicsType = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _moduleDeviceProfile;
        public bool ModuleDeviceProfile
        {
            get { return _moduleDeviceProfile; }
            set
            {
                OnNotifyPropertyChanging(value);
                _moduleDeviceProfile = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _isDrive = false;
        /// <summary>
        /// Unlike IsDrive on the PDO tab, this flag does not change any other property.
        /// </summary>
        public bool IsDrive
        {
            get { return _isDrive; }
            set
            {
                OnNotifyPropertyChanging(value);
                _isDrive = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _isDevice = false;
        /// <summary>
        /// As in the PDO tab, IsDevice skips OnNotifyPropertyChanging, so changing it leaves no
        /// undo entry.
        /// </summary>
        public bool IsDevice
        {
            get { return _isDevice; }
            set
            {
                _isDevice = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _completeAccess = false;
        public bool CompleteAccess
        {
            get { return _completeAccess; }
            set
            {
                OnNotifyPropertyChanging(value);
                _completeAccess = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _mailboxStatus = false;
        public bool MailboxStatus
        {
            get { return _mailboxStatus; }
            set
            {
                OnNotifyPropertyChanging(value);
                _mailboxStatus = value;
                OnNotifyPropertyChanged();
            }
        }

        string _mailboxLength;
        public string MailboxLength
        {
            get { return _mailboxLength; }
            set
            {
                OnNotifyPropertyChanging(value);
                _mailboxLength = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Preset cycle times as strings. The empty entry allows a blank choice, and
        /// MinimumCycleTime and CycleTimeInterval share this one list, each appending values that
        /// are not listed.
        /// </summary>
        private ObservableCollection<string> _cycleTimes = new ObservableCollection<string>()
        {
            "100",
            "125",
            "250",
            "500",
            "1000",
            ""
        };
        public ObservableCollection<string> CycleTimes
        {
            get { return _cycleTimes; }
            set {
                OnNotifyPropertyChanging(value);
                _cycleTimes = value;
                OnNotifyPropertyChanged();
            }
        }

        string _minimumCycleTime;
        public string MinimumCycleTime
        {
            get { return _minimumCycleTime; }
            set
            {
                OnNotifyPropertyChanging(value);
                // A value set here also becomes selectable for CycleTimeInterval, since both use
                // CycleTimes.
                if (!CycleTimes.Contains(value))
                {
                    CycleTimes.Add(value);
                }
                _minimumCycleTime = value;
                OnNotifyPropertyChanged();
            }
        }

        string _cycleTimeInterval;
        public string CycleTimeInterval
        {
            get { return _cycleTimeInterval; }
            set
            {
                OnNotifyPropertyChanging(value);
                if (!CycleTimes.Contains(value))
                {
                    CycleTimes.Add(value);
                }
                _cycleTimeInterval = value;
                OnNotifyPropertyChanged();
            }
        }

        string _defaultResolution;
        public string DefaultResolution
        {
            get { return _defaultResolution; }
            set
            {
                OnNotifyPropertyChanging(value);
                _defaultResolution = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _aoE = false;
        public bool AoE
        {
            get { return _aoE; }
            set
            {
                OnNotifyPropertyChanging(value);
                _aoE = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _eoE = false;
        public bool EoE
        {
            get { return _eoE; }
            set
            {
                OnNotifyPropertyChanging(value);
                _eoE = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _foE = false;
        public bool FoE
        {
            get { return _foE; }
            set
            {
                OnNotifyPropertyChanging(value);
                _foE = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _noT = false;
        public bool NoT
        {
            get { return _noT; }
            set
            {
                OnNotifyPropertyChanging(value);
                _noT = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _poT = false;
        public bool PoT
        {
            get { return _poT; }
            set
            {
                OnNotifyPropertyChanging(value);
                _poT = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _otInvert = false;
        public bool OtInvert
        {
            get { return _otInvert; }
            set
            {
                OnNotifyPropertyChanging(value);
                _otInvert = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _resolutionObject = false;
        public bool ResolutionObject
        {
            get { return _resolutionObject; }
            set
            {
                OnNotifyPropertyChanging(value);
                _resolutionObject = value;
                OnNotifyPropertyChanged();
            }
        }

        string _resolutionIndex;
        /// <summary>
        /// Location and size of the resolution object as typed text. Initialize sets their starting
        /// values.
        /// </summary>
        public string ResolutionIndex
        {
            get
            {
                return _resolutionIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _resolutionIndex = value;
                OnNotifyPropertyChanged();
            }
        }
        string _resolutionSubindex;
        public string ResolutionSubindex
        {
            get
            {
                return _resolutionSubindex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _resolutionSubindex = value;
                OnNotifyPropertyChanged();
            }
        }
        string _resolutionLength;
        public string ResolutionLength
        {
            get
            {
                return _resolutionLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _resolutionLength = value;
                OnNotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Set on load, as in the PDO tab. Until then, Initialize and the edit handler skip their
        /// Dirty update.
        /// </summary>
        private void PropertiesTabUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            container = System.Windows.Window.GetWindow(this) as MainWindow;
        }

        private void PhysCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void PropertiesDistributedClockCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events with no added item, such as a plain deselection, are ignored. Otherwise the
            // first added item's text becomes DistributedClock, which in turn sets AssignActivate.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var newItem = e.AddedItems[0];
                DistributedClock = newItem.ToString();
            }
        }

        /// <summary>
        /// Resets the tab to blank defaults through the public setters, so each reset raises
        /// notifications and records an undo entry just like a user edit.
        /// </summary>
        public void Initialize()
        {
            DisplayName = "";
            PhyicsType = "";
            IsDrive = false;
            // Setting "No clock" also sets AssignActivate to 0 through the DistributedClock
            // setter.
            DistributedClock = "No clock";
            CompleteAccess = false;
            MailboxStatus = false;
            MailboxLength = "";

            // Clearing the enable flags leaves the buttons' DeviceTypeSm Tags in place, while the
            // summary strings below go back to their zero-address text.
            InputEnable = false;
            OutputEnable = false;
            MbInputEnable = false;
            MbOutputEnable = false;
            InputAddressFlags = "Input: Address #x0000, Flags #x00";
            OutputAddressFlags = "Output: Address #x0000, Flags #x00";
            MbInputAddressFlags = "Mailbox input: Address #x0000, Flags #x00";
            MbOutputAddressFlags = "Mailbox output: Address #x0000, Flags #x00";

            MinimumCycleTime = "";
            CycleTimeInterval = "";
            DefaultResolution = "";
            // The first time, an empty PDI type is appended to PDITypes, because the lookup table
            // has no empty entry.
            PDIType = "";
            AoE = false;
            EoE = false;
            FoE = false;
            NoT = false;
            PoT = false;
            OtInvert = false;

            ResolutionObject = false;
            ResolutionIndex = "#x608F";
            ResolutionSubindex = "1";
            ResolutionLength = "32";
            // Explicit Dirty mark at the end. When container is null, the setters above have not
            // marked it either.
            if (container != null)
                container.Dirty = true;
        }

        /// <summary>
        /// Opens EditSyncManager on the DeviceTypeSm held in the clicked button's Tag. If the
        /// dialog is accepted, the edited object is stored back and the matching summary line is
        /// rebuilt.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is null for a sync manager that was never enabled, so the dialog can receive
            // a null Sm. The static MainWindow._this is set as Owner so the dialog belongs to the
            // main window.
            var winDialog = new EditSyncManager
            {
                Sm = (sender as System.Windows.Controls.Button).Tag as DeviceTypeSm,
                Owner = MainWindow._this
            };
            // Changes are applied only when ShowDialog returns true; false leaves the Tag and the
            // summary text unchanged.
            if (winDialog.ShowDialog().Value)
            {
                (sender as System.Windows.Controls.Button).Tag = winDialog.Sm;
                // The dialog's Sm name, compared case-insensitively, picks which summary to
                // rebuild; a name matching none of the four still updates the Tag and Dirty.
                // Example: Sm = "MBoxIn" rebuilds MbInputAddressFlags from StartAddress and
                // ControlByte as hex text.
                if (string.Compare(winDialog.Sm.Sm, "inputs", true) == 0)
                {
                    InputAddressFlags = "Input: Address " + winDialog.Sm.StartAddress.ToHexString() + ", Flags " + winDialog.Sm.ControlByte.ToHexString();
                }
                if (string.Compare(winDialog.Sm.Sm, "outputs", true) == 0)
                {
                    OutputAddressFlags = "Output: Address " + winDialog.Sm.StartAddress.ToHexString() + ", Flags " + winDialog.Sm.ControlByte.ToHexString();
                }
                if (string.Compare(winDialog.Sm.Sm, "mboxin", true) == 0)
                {
                    MbInputAddressFlags = "Mailbox input: Address " + winDialog.Sm.StartAddress.ToHexString() + ", Flags " + winDialog.Sm.ControlByte.ToHexString();
                }
                if (string.Compare(winDialog.Sm.Sm, "mboxout", true) == 0)
                {
                    MbOutputAddressFlags = " Mailbox output: Address " + winDialog.Sm.StartAddress.ToHexString() + ", Flags " + winDialog.Sm.ControlByte.ToHexString();
                }
                if (container != null)
                    container.Dirty = true;
            }
        }
    }
}
