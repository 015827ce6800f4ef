/*
 * Holds the details of one device for a WPF tooltip as dependency properties: identification
 * numbers, addresses, names, indexes, process data lengths, state and simulation flags. Each
 * public value pairs a registered dependency property with a CLR wrapper whose setter ignores
 * equal values, stores the value through SetValue and then raises PropertyChanged, so both
 * bindings and PropertyChanged listeners see the change. Two groups are derived rather than set by
 * callers: the axis and IO flags feed a private combined flag through a metadata callback, and a
 * nullable integer state feeds three read-only state properties. The constructor loads the markup
 * before copying one setting from the application container.
 */
using System;
using System.ComponentModel;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using Application = System.Windows.Application;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for DeviceDetailsTooltip.xaml
    /// </summary>
    public partial class DeviceDetailsTooltip : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Registered with OnSimulatedPropertyChanged so that any change recomputes IsSimulated,
        /// whether it comes through the wrapper, a binding or a style. The false default keeps the
        /// combined flag false until one of the two flags is set.
        /// </summary>
        public static readonly DependencyProperty IsSimulatedAxisProperty =
            DependencyProperty.Register(
                nameof(IsSimulatedAxis),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnSimulatedPropertyChanged));

        /// <summary>
        /// Shares the callback of IsSimulatedAxisProperty. Both flags must stay wired to it,
        /// otherwise a change to this flag alone would leave IsSimulated out of step.
        /// </summary>
        public static readonly DependencyProperty IsSimulatedIOProperty =
            DependencyProperty.Register(
                nameof(IsSimulatedIO),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnSimulatedPropertyChanged));

        /// <summary>
        /// Private and without a callback: only UpdateIsSimulated writes it, and it holds the OR of
        /// the axis and IO flags. For example, it is true while IsSimulatedAxis is true and
        /// IsSimulatedIO is false.
        /// </summary>
        private static readonly DependencyProperty IsSimulatedProperty =
            DependencyProperty.Register(
                nameof(IsSimulated),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty SlaveIdProperty =
            DependencyProperty.Register(
                nameof(SlaveId),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Stores the device state as a nullable int, with null meaning no state is known. The
        /// callback in the metadata runs on every effective change, including changes made by
        /// bindings that never pass through the CLR setter. It is therefore the one place that
        /// refreshes the two derived names it raises on every change.
        /// </summary>
        public static readonly DependencyProperty SlaveStateIntValueProperty = DependencyProperty.Register(
            nameof(SlaveStateIntValue), typeof (int?), typeof (DeviceDetailsTooltip),
            new PropertyMetadata(null, (d, e) =>
            {
                var c = (DeviceDetailsTooltip) d;
                c.RaisePropertyChanged("SlaveStateText");
                c.RaisePropertyChanged("IsSlaveStateExists");
            }));

        /// <summary>
        /// The UInt32 properties need a uint default such as 0u. WPF checks the default against the
        /// registered type, and a plain int 0 would make registration fail when the class is first
        /// used.
        /// </summary>
        public static readonly DependencyProperty VendorIdProperty =
            DependencyProperty.Register(
                nameof(VendorId),
                typeof(UInt32),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0u, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty ProductCodeProperty =
            DependencyProperty.Register(
                nameof(ProductCode),
                typeof(UInt32),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0u, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty RevisionNumberProperty =
            DependencyProperty.Register(
                nameof(RevisionNumber),
                typeof(UInt32),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0u, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty SerialNumberProperty =
            DependencyProperty.Register(
                nameof(SerialNumber),
                typeof(UInt32),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0u, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The field name differs from the registered name. The property registers "AliasAddress",
        /// which matches the AliasAddress wrapper, so bindings and markup refer to it as
        /// AliasAddress. It is a separate value from AliasProperty and the Alias wrapper.
        /// </summary>
        public static readonly DependencyProperty EthercatAliasProperty =
            DependencyProperty.Register(
                "AliasAddress",
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty ExplicitIdProperty =
            DependencyProperty.Register(
                nameof(ExplicitId),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty PhysAddressProperty =
            DependencyProperty.Register(
                nameof(PhysAddress),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Defaults to an empty string rather than null. Because the setter's ordinal comparison
        /// treats null and an empty string as different, assigning null to an unset name still
        /// counts as a change and raises a notification.
        /// </summary>
        public static readonly DependencyProperty DefaultNameProperty =
            DependencyProperty.Register(
                nameof(DefaultName),
                typeof(string),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty VariableNameProperty =
            DependencyProperty.Register(
                nameof(VariableName),
                typeof(string),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsVariableNameVisibleProperty =
            DependencyProperty.Register(
                nameof(IsVariableNameVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsDisplayVariableNameAsCustomNameProperty =
            DependencyProperty.Register(
                nameof(IsDisplayVariableNameAsCustomName),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// None of the value properties are tied to their Is...Visible flags in this class. Each
        /// value and its flag are set separately by callers.
        /// </summary>
        public static readonly DependencyProperty OriginalIndexProperty =
            DependencyProperty.Register(
                nameof(OriginalIndex),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsOriginalIndexVisibleProperty =
            DependencyProperty.Register(
                nameof(IsOriginalIndexVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HighlightOriginalIndexProperty =
            DependencyProperty.Register(
                nameof(HighlightOriginalIndex),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty InputLengthProperty =
            DependencyProperty.Register(
                nameof(InputLength),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty OutputLengthProperty =
            DependencyProperty.Register(
                nameof(OutputLength),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsIoLengthVisibleProperty =
            DependencyProperty.Register(
                nameof(IsIoLengthVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register(
                nameof(Index),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsIndexVisibleProperty =
            DependencyProperty.Register(
                nameof(IsIndexVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty AliasProperty =
            DependencyProperty.Register(
                nameof(Alias),
                typeof(int),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The false default only lasts until the end of construction, because the constructor
        /// overwrites it from the settings on every new instance.
        /// </summary>
        public static readonly DependencyProperty IsAliasVisibleProperty =
            DependencyProperty.Register(
                nameof(IsAliasVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Unlike DefaultName and VariableName, Summary defaults to null. An unset summary
        /// therefore reads as null, and assigning an empty string counts as a change.
        /// </summary>
        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register(
                nameof(Summary),
                typeof(string),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty IsSummaryVisibleProperty =
            DependencyProperty.Register(
                nameof(IsSummaryVisible),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Uses plain PropertyMetadata instead of FrameworkPropertyMetadata. With the None option
        /// used by its neighbours, both carry only a default value here, so the property behaves
        /// like the others.
        /// </summary>
        public static readonly DependencyProperty UseProhibitedProperty =
            DependencyProperty.Register(
                nameof(UseProhibited),
                typeof(bool),
                typeof(DeviceDetailsTooltip),
                new PropertyMetadata(false));

        #endregion Fields

        #region Public Events

        /// <summary>
        /// Raised by every CLR setter after SetValue, and by the SlaveStateIntValue metadata
        /// callback. The property name is passed as a literal string, so each name must match its
        /// wrapper exactly for listeners to recognise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Ctor/Dtor

        /// <summary>
        /// Each instance reads the alias setting once, here. A later change to the setting does not
        /// reach instances that already exist unless IsAliasVisible is set again.
        /// </summary>
        public DeviceDetailsTooltip()
        {
            // Runs first so the markup's element tree and any values it assigns exist before code
            // touches them. The IsAliasVisible assignment comes after it, so it replaces a value
            // that markup may have set on the root element.
            InitializeComponent();
            // Resolved from the container on each construction rather than kept in a field.
            var settings = CompositionRoot.Ioc.GetInstance<IConfigToolSettings>();
            IsAliasVisible = settings.IsAliasSupportEnabledProcessCache;
        }

        #endregion Ctor/Dtor

        #region Private Methods

        /// <summary>
        /// Does nothing when no handler is attached. Handlers run synchronously on the calling
        /// thread, which is the control's own thread, because every caller has just gone through
        /// SetValue.
        /// </summary>
        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// The setter skips equal values, so neither SetValue nor the notification runs for them.
        /// SetValue triggers OnSimulatedPropertyChanged synchronously, so IsSimulated is already
        /// updated, and its own notification raised, before listeners hear that IsSimulatedAxis
        /// changed.
        /// </summary>
        public bool IsSimulatedAxis
        {
            get { return (bool) GetValue(IsSimulatedAxisProperty); }
            set
            {
                if (IsSimulatedAxis == value)
                {
                    return;
                }
                SetValue(IsSimulatedAxisProperty, value);
                RaisePropertyChanged("IsSimulatedAxis");
            }
        }

        /// <summary>
        /// Follows the same pattern as IsSimulatedAxis. For example, with the axis flag false,
        /// setting this to true sets IsSimulated to true, and setting it back to false returns
        /// IsSimulated to false.
        /// </summary>
        public bool IsSimulatedIO
        {
            get { return (bool) GetValue(IsSimulatedIOProperty); }
            set
            {
                if (IsSimulatedIO == value)
                {
                    return;
                }
                SetValue(IsSimulatedIOProperty, value);
                RaisePropertyChanged("IsSimulatedIO");
            }
        }

        /// <summary>
        /// Static because WPF metadata callbacks are static, and d is the instance whose axis or IO
        /// flag changed. The event arguments are not needed because both flags are read fresh.
        /// </summary>
        private static void OnSimulatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DeviceDetailsTooltip) d).UpdateIsSimulated();
        }

        /// <summary>
        /// Reads both current values instead of using only the changed one, so the result is
        /// correct whichever flag triggered it. When the OR result is unchanged, the IsSimulated
        /// setter returns early and raises nothing.
        /// </summary>
        private void UpdateIsSimulated()
        {
            IsSimulated = IsSimulatedAxis || IsSimulatedIO;
        }

        /// <summary>
        /// Private, so callers cannot set it out of step with the two flags.
        /// </summary>
        private bool IsSimulated
        {
            get { return (bool) GetValue(IsSimulatedProperty); }
            set
            {
                if (IsSimulated == value)
                {
                    return;
                }
                SetValue(IsSimulatedProperty, value);
                RaisePropertyChanged("IsSimulated");
            }
        }

        /// <summary>
        /// The wrappers from here on follow one pattern. The getter reads through GetValue with a
        /// cast to the registered type. The setter returns early for an equal value, and otherwise
        /// calls SetValue and then raises PropertyChanged with the wrapper's name.
        /// </summary>
        public int SlaveId
        {
            get { return (int) GetValue(SlaveIdProperty); }
            set
            {
                if (SlaveId == value)
                {
                    return;
                }
                SetValue(SlaveIdProperty, value);
                RaisePropertyChanged("SlaveId");
            }
        }

        /// <summary>
        /// Compared with object.Equals because the values are nullable: null equals null, and 3
        /// equals 3 after boxing, so only a real change passes. Through this setter, the metadata
        /// callback raises SlaveStateText and IsSlaveStateExists during SetValue. These lines then
        /// raise them again along with SlaveStateValue and SlaveStateIntValue, so listeners receive
        /// those two names twice. Changes made by bindings raise only the callback's two names.
        /// </summary>
        public int? SlaveStateIntValue
        {
            get { return (int?) GetValue(SlaveStateIntValueProperty); }
            set
            {
                if (Equals(SlaveStateIntValue, value))
                {
                    return;
                }
                SetValue(SlaveStateIntValueProperty, value);
                RaisePropertyChanged("SlaveStateValue");
                RaisePropertyChanged("SlaveStateText");
                RaisePropertyChanged("IsSlaveStateExists");
                RaisePropertyChanged("SlaveStateIntValue");
            }
        }

        /// <summary>
        /// Computed on every read, with no storage of its own. It is null when SlaveStateIntValue
        /// is null, and otherwise the integer cast to EthercatState. An integer with no named
        /// member still casts, because C# enum casts do not check the value.
        /// </summary>
        public EthercatState? SlaveStateValue
        {
            get { return !SlaveStateIntValue.HasValue ? null : new EthercatState?((EthercatState) SlaveStateIntValue.Value); }
        }

        /// <summary>
        /// Returns null when there is no state. Otherwise the text comes from ToTranslation called
        /// on the enum value.
        /// </summary>
        public string SlaveStateText
        {
            get
            {
                var state = SlaveStateValue;
                if (!state.HasValue)
                {
                    return null;
                }
                return state.Value.ToTranslation();
            }
        }

        /// <summary>
        /// True whenever SlaveStateIntValue holds any value, including 0. It does not check whether
        /// the number is a named EthercatState member.
        /// </summary>
        public bool IsSlaveStateExists
        {
            get { return SlaveStateIntValue.HasValue; }
        }

        /// <summary>
        /// Like the other UInt32 wrappers, compares unsigned values directly, so the full range
        /// from 0 to 4294967295 is stored without any sign conversion.
        /// </summary>
        public UInt32 VendorId
        {
            get { return (UInt32) GetValue(VendorIdProperty); }
            set
            {
                if (VendorId == value)
                {
                    return;
                }
                SetValue(VendorIdProperty, value);
                RaisePropertyChanged("VendorId");
            }
        }

        public UInt32 ProductCode
        {
            get { return (UInt32) GetValue(ProductCodeProperty); }
            set
            {
                if (ProductCode == value)
                {
                    return;
                }
                SetValue(ProductCodeProperty, value);
                RaisePropertyChanged("ProductCode");
            }
        }

        public UInt32 RevisionNumber
        {
            get { return (UInt32) GetValue(RevisionNumberProperty); }
            set
            {
                if (RevisionNumber == value)
                {
                    return;
                }
                SetValue(RevisionNumberProperty, value);
                RaisePropertyChanged("RevisionNumber");
            }
        }

        public UInt32 SerialNumber
        {
            get { return (UInt32) GetValue(SerialNumberProperty); }
            set
            {
                if (SerialNumber == value)
                {
                    return;
                }
                SetValue(SerialNumberProperty, value);
                RaisePropertyChanged("SerialNumber");
            }
        }

        /// <summary>
        /// Reads and writes EthercatAliasProperty. The wrapper's name matches the registration
        /// string, not the field name.
        /// </summary>
        public int AliasAddress
        {
            get { return (int) GetValue(EthercatAliasProperty); }
            set
            {
                if (AliasAddress == value)
                {
                    return;
                }
                SetValue(EthercatAliasProperty, value);
                RaisePropertyChanged("AliasAddress");
            }
        }

        public int ExplicitId
        {
            get { return (int) GetValue(ExplicitIdProperty); }
            set
            {
                if (ExplicitId == value)
                {
                    return;
                }
                SetValue(ExplicitIdProperty, value);
                RaisePropertyChanged("ExplicitId");
            }
        }

        public int PhysAddress
        {
            get { return (int) GetValue(PhysAddressProperty); }
            set
            {
                if (PhysAddress == value)
                {
                    return;
                }
                SetValue(PhysAddressProperty, value);
                RaisePropertyChanged("PhysAddress");
            }
        }

        /// <summary>
        /// Compared ordinally, so names that differ only in case count as changes and are stored.
        /// </summary>
        public string DefaultName
        {
            get { return (string) GetValue(DefaultNameProperty); }
            set
            {
                if (String.Equals(DefaultName, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(DefaultNameProperty, value);
                RaisePropertyChanged("DefaultName");
            }
        }

        public string VariableName
        {
            get { return (string) GetValue(VariableNameProperty); }
            set
            {
                if (String.Equals(VariableName, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(VariableNameProperty, value);
                RaisePropertyChanged("VariableName");
            }
        }

        public bool IsVariableNameVisible
        {
            get { return (bool) GetValue(IsVariableNameVisibleProperty); }
            set
            {
                if (IsVariableNameVisible == value)
                {
                    return;
                }
                SetValue(IsVariableNameVisibleProperty, value);
                RaisePropertyChanged("IsVariableNameVisible");
            }
        }

        public bool IsDisplayVariableNameAsCustomName
        {
            get { return (bool) GetValue(IsDisplayVariableNameAsCustomNameProperty); }
            set
            {
                if (IsDisplayVariableNameAsCustomName == value)
                {
                    return;
                }
                SetValue(IsDisplayVariableNameAsCustomNameProperty, value);
                RaisePropertyChanged("IsDisplayVariableNameAsCustomName");
            }
        }

        public int OriginalIndex
        {
            get { return (int) GetValue(OriginalIndexProperty); }
            set
            {
                if (OriginalIndex == value)
                {
                    return;
                }
                SetValue(OriginalIndexProperty, value);
                RaisePropertyChanged("OriginalIndex");
            }
        }

        public bool IsOriginalIndexVisible
        {
            get { return (bool) GetValue(IsOriginalIndexVisibleProperty); }
            set
            {
                if (IsOriginalIndexVisible == value)
                {
                    return;
                }
                SetValue(IsOriginalIndexVisibleProperty, value);
                RaisePropertyChanged("IsOriginalIndexVisible");
            }
        }

        /// <summary>
        /// Independent of IsOriginalIndexVisible: setting one does not change the other.
        /// </summary>
        public bool HighlightOriginalIndex
        {
            get { return (bool) GetValue(HighlightOriginalIndexProperty); }
            set
            {
                if (HighlightOriginalIndex == value)
                {
                    return;
                }
                SetValue(HighlightOriginalIndexProperty, value);
                RaisePropertyChanged("HighlightOriginalIndex");
            }
        }

        /// <summary>
        /// Has no range check, so a negative length is stored as given.
        /// </summary>
        public int InputLength
        {
            get { return (int) GetValue(InputLengthProperty); }
            set
            {
                if (InputLength == value)
                {
                    return;
                }
                SetValue(InputLengthProperty, value);
                RaisePropertyChanged("InputLength");
            }
        }

        public int OutputLength
        {
            get { return (int) GetValue(OutputLengthProperty); }
            set
            {
                if (OutputLength == value)
                {
                    return;
                }
                SetValue(OutputLengthProperty, value);
                RaisePropertyChanged("OutputLength");
            }
        }

        public bool IsIoLengthVisible
        {
            get { return (bool) GetValue(IsIoLengthVisibleProperty); }
            set
            {
                if (IsIoLengthVisible == value)
                {
                    return;
                }
                SetValue(IsIoLengthVisibleProperty, value);
                RaisePropertyChanged("IsIoLengthVisible");
            }
        }

        /// <summary>
        /// Index and OriginalIndex are separate values with separate visibility flags, and nothing
        /// in this class keeps them in step.
        /// </summary>
        public int Index
        {
            get { return (int) GetValue(IndexProperty); }
            set
            {
                if (Index == value)
                {
                    return;
                }
                SetValue(IndexProperty, value);
                RaisePropertyChanged("Index");
            }
        }

        public bool IsIndexVisible
        {
            get { return (bool) GetValue(IsIndexVisibleProperty); }
            set
            {
                if (IsIndexVisible == value)
                {
                    return;
                }
                SetValue(IsIndexVisibleProperty, value);
                RaisePropertyChanged("IsIndexVisible");
            }
        }

        public int Alias
        {
            get { return (int) GetValue(AliasProperty); }
            set
            {
                if (Alias == value)
                {
                    return;
                }
                SetValue(AliasProperty, value);
                RaisePropertyChanged("Alias");
            }
        }

        /// <summary>
        /// Set from the settings in the constructor. Any later assignment replaces that value for
        /// this instance only.
        /// </summary>
        public bool IsAliasVisible
        {
            get { return (bool) GetValue(IsAliasVisibleProperty); }
            set
            {
                if (IsAliasVisible == value)
                {
                    return;
                }
                SetValue(IsAliasVisibleProperty, value);
                RaisePropertyChanged("IsAliasVisible");
            }
        }

        /// <summary>
        /// The ordinal comparison handles null: a null Summary equals a null value, but null and an
        /// empty string are not equal.
        /// </summary>
        public string Summary
        {
            get { return (string) GetValue(SummaryProperty); }
            set
            {
                if (String.Equals(Summary, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(SummaryProperty, value);
                RaisePropertyChanged("Summary");
            }
        }

        public bool IsSummaryVisible
        {
            get { return (bool) GetValue(IsSummaryVisibleProperty); }
            set
            {
                if (IsSummaryVisible == value)
                {
                    return;
                }
                SetValue(IsSummaryVisibleProperty, value);
                RaisePropertyChanged("IsSummaryVisible");
            }
        }

        /// <summary>
        /// Setting it raises only "UseProhibited", because no derived property in this class
        /// depends on it.
        /// </summary>
        public bool UseProhibited
        {
            get { return (bool) GetValue(UseProhibitedProperty); }
            set
            {
                if (UseProhibited == value)
                {
                    return;
                }
                SetValue(UseProhibitedProperty, value);
                RaisePropertyChanged("UseProhibited");
            }
        }

        #endregion Public Properties
    }
}
