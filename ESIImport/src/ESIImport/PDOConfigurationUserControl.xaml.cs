/*
 * Holds editable settings for a WPF control. These are TxPdoIndex, RxPdoIndex and 29 groups, each
 * made of a Present flag plus Index, SubIndex and BitLength strings. The control is its own
 * DataContext, so bindings read and write these properties directly. Every setter runs the same
 * sequence: OnNotifyPropertyChanging raises PropertyChanging and pushes an UndoElement carrying
 * the incoming value to UndoRedo, then the backing field is assigned, then OnNotifyPropertyChanged
 * raises PropertyChanged. Both helpers set Dirty on the hosting MainWindow that UserControl_Loaded
 * looks up, so setters need the control loaded in a MainWindow first. Initialize clears all 29
 * groups through those setters but leaves TxPdoIndex and RxPdoIndex untouched.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for PDOConfigurationUserControl.xaml
    /// </summary>
    public partial class PDOConfigurationUserControl : UserControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Hosting MainWindow. It is assigned only in UserControl_Loaded and read by both
        /// notification helpers to set its Dirty flag.
        /// </summary>
        MainWindow container;

        /// <summary>
        /// Backing field for TxPdoIndex. It starts null and, unlike the 29 groups below, is not
        /// reset by Initialize.
        /// </summary>
        private string _TxPdoIndex;
        /// <summary>
        /// Backing field for RxPdoIndex. It is also null until set and lies outside the reset done
        /// by Initialize.
        /// </summary>
        private string _RxPdoIndex;


        /// <summary>
        /// Every group of four fields below follows one layout: a bool Present flag and three
        /// strings, Index, SubIndex and BitLength. Strings start null and bools false until
        /// Initialize or a setter runs. None of them is parsed or checked in this control, so any
        /// text written through a binding is stored as is.
        /// </summary>
        private bool _controlWordPresent;
        private string _controlWordIndex;
        private string _controlWordSubIndex;
        private string _controlWordBitLength;


        private bool _targetPositionPresent;
        private string _targetPositionIndex;
        private string _targetPositionSubIndex;
        private string _targetPositionBitLength;

        private bool _targetVelocityPresent;
        private string _targetVelocityIndex;
        private string _targetVelocitySubIndex;
        private string _targetVelocityBitLength;

        private bool _targetTorquePresent;
        private string _targetTorqueIndex;
        private string _targetTorqueSubIndex;
        private string _targetTorqueBitLength;

        private bool _digitalOutputsPresent;
        private string _digitalOutputsIndex;
        private string _digitalOutputsSubIndex;
        private string _digitalOutputsBitLength;

        private bool _torqueOffsetPresent;
        private string _torqueOffsetIndex;
        private string _torqueOffsetSubIndex;
        private string _torqueOffsetBitLength;

        private bool _modesOfOperationPresent;
        private string _modesOfOperationIndex;
        private string _modesOfOperationSubIndex;
        private string _modesOfOperationBitLength;

        private bool _maxTorquePresent;
        private string _maxTorqueIndex;
        private string _maxTorqueSubIndex;
        private string _maxTorqueBitLength;

        private bool _maxCurrentPresent;
        private string _maxCurrentIndex;
        private string _maxCurrentSubIndex;
        private string _maxCurrentBitLength;

        private bool _profileVelocityPresent;
        private string _profileVelocityIndex;
        private string _profileVelocitySubIndex;
        private string _profileVelocityBitLength;

        private bool _profileAccelerationPresent;
        private string _profileAccelerationIndex;
        private string _profileAccelerationSubIndex;
        private string _profileAccelerationBitLength;

        private bool _profileDecelerationPresent;
        private string _profileDecelerationIndex;
        private string _profileDecelerationSubIndex;
        private string _profileDecelerationBitLength;

        /// <summary>
        /// The _cusomOutput1 fields back properties named CustomOutput1Present, CustomOutput1Index
        /// and so on. Notifications and undo entries carry those property names, never these field
        /// names.
        /// </summary>
        private bool _cusomOutput1Present;
        private string _cusomOutput1Index;
        private string _cusomOutput1SubIndex;
        private string _cusomOutput1BitLength;

        private bool _cusomOutput2Present;
        private string _cusomOutput2Index;
        private string _cusomOutput2SubIndex;
        private string _cusomOutput2BitLength;

        private bool _touchProbeControlPresent;
        private string _touchProbeControlIndex;
        private string _touchProbeControlSubIndex;
        private string _touchProbeControlBitLength;

        private bool _statusWordPresent;
        private string _statusWordIndex;
        private string _statusWordSubIndex;
        private string _statusWordBitLength;

        private bool _positionActualValuePresent;
        private string _positionActualValueIndex;
        private string _positionActualValueSubIndex;
        private string _positionActualValueBitLength;

        private bool _velocityActualValuePresent;
        private string _velocityActualValueIndex;
        private string _velocityActualValueSubIndex;
        private string _velocityActualValueBitLength;

        private bool _torqueActualValuePresent;
        private string _torqueActualValueIndex;
        private string _torqueActualValueSubIndex;
        private string _torqueActualValueBitLength;

        private bool _currentActualValuePresent;
        private string _currentActualValueIndex;
        private string _currentActualValueSubIndex;
        private string _currentActualValueBitLength;

        private bool _digitalInputsPresent;
        private string _digitalInputsIndex;
        private string _digitalInputsSubIndex;
        private string _digitalInputsBitLength;

        private bool _modesOfOperationDisplayPresent;
        private string _modesOfOperationDisplayIndex;
        private string _modesOfOperationDisplaySubIndex;
        private string _modesOfOperationDisplayBitLength;

        private bool _touchProbeStatusPresent;
        private string _touchProbeStatusIndex;
        private string _touchProbeStatusSubIndex;
        private string _touchProbeStatusBitLength;

        private bool _additionalPositionActualValuePresent;
        private string _additionalPositionActualValueIndex;
        private string _additionalPositionActualValueSubIndex;
        private string _additionalPositionActualValueBitLength;

        private bool _followingErrorPresent;
        private string _followingErrorIndex;
        private string _followingErrorSubIndex;
        private string _followingErrorBitLength;

        private bool _probePositivePresent;
        private string _probePositiveIndex;
        private string _probePositiveSubIndex;
        private string _probePositiveBitLength;

        private bool _probeNegativePresent;
        private string _probeNegativeIndex;
        private string _probeNegativeSubIndex;
        private string _probeNegativeBitLength;

        /// <summary>
        /// The same split applies here: the _cusomInput1 fields sit behind properties whose names
        /// begin with CustomInput1.
        /// </summary>
        private bool _cusomInput1Present;
        private string _cusomInput1Index;
        private string _cusomInput1SubIndex;
        private string _cusomInput1BitLength;

        /// <summary>
        /// Last declared group. Like the other 28, its strings stay null until a setter or
        /// Initialize writes them.
        /// </summary>
        private bool _cusomInput2Present;
        private string _cusomInput2Index;
        private string _cusomInput2SubIndex;
        private string _cusomInput2BitLength;




        /// <summary>
        /// InitializeComponent builds the control's visual tree, then the control becomes its own
        /// DataContext. At this point fields still hold null and false, and container stays null
        /// until Loaded fires.
        /// </summary>
        public PDOConfigurationUserControl()
        {
            // Must come first because it creates the control's elements and bindings. DataContext
            // is assigned afterwards, and bindings that rely on the inherited DataContext update
            // when it changes.
            InitializeComponent();
            // Child elements inherit this DataContext, so a binding path such as ControlWordIndex
            // resolves to the property of that name on this instance. Renaming a property
            // therefore needs the matching binding path changed too.
            DataContext = this;
        }

        /// <summary>
        /// Not part of any group and not cleared by Initialize, so its value survives a reset. It
        /// still goes through the same undo and Dirty path as every other setter.
        /// </summary>
        public string TxPdoIndex
        {
            get
            {
                return _TxPdoIndex;
            }
            set
            {
                // Runs before the assignment, so PropertyChanging handlers still see the old value
                // through the getter while the undo entry receives the new one. If a handler or
                // UndoPush throws, the field keeps its old value.
                OnNotifyPropertyChanging(value);
                // There is no equality check: assigning the value already held still raises both
                // events, pushes an undo entry and sets Dirty.
                _TxPdoIndex = value;
                // Runs after the field changes, so PropertyChanged handlers and bindings read the
                // new value. CallerMemberName supplies "TxPdoIndex" as the property name.
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as TxPdoIndex: each assignment pushes its own undo entry, and Initialize
        /// does not touch it.
        /// </summary>
        public string RxPdoIndex
        {
            get
            {
                return _RxPdoIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _RxPdoIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        #region ControlWord Properties

        /// <summary>
        /// Nothing ties this flag to the three strings below. Setting it to false leaves
        /// ControlWordIndex, ControlWordSubIndex and ControlWordBitLength exactly as they were.
        /// </summary>
        public bool ControlWordPresent
        {
            get
            {
                return _controlWordPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _controlWordPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Example: a binding writes "x" here. OnNotifyPropertyChanging("x") receives propertyName
        /// "ControlWordIndex" and pushes UndoElement(this, "ControlWordIndex", "x"). The field then
        /// becomes "x", and PropertyChanged names ControlWordIndex.
        /// </summary>
        public string ControlWordIndex
        {
            get
            {
                return _controlWordIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _controlWordIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored verbatim. Nothing in this control parses or range-checks the text, so an empty
        /// string, null or any other text is accepted.
        /// </summary>
        public string ControlWordSubIndex
        {
            get
            {
                return _controlWordSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _controlWordSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// BitLength is a string like the other two text fields, not a number, and no arithmetic is
        /// done on it in this control.
        /// </summary>
        public string ControlWordBitLength
        {
            get
            {
                return _controlWordBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _controlWordBitLength = value;
                OnNotifyPropertyChanged();
            }
        }


        #endregion

        #region TargetPosition Properties

        /// <summary>
        /// Each of the four setters in this region pushes its own undo entry. Editing
        /// TargetPositionIndex, TargetPositionSubIndex and TargetPositionBitLength one after
        /// another therefore yields three separate entries, not one.
        /// </summary>
        public bool TargetPositionPresent
        {
            get
            {
                return _targetPositionPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetPositionPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetPositionIndex
        {
            get
            {
                return _targetPositionIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetPositionIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetPositionSubIndex
        {
            get
            {
                return _targetPositionSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetPositionSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetPositionBitLength
        {
            get
            {
                return _targetPositionBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetPositionBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TargetVelocity Properties

        /// <summary>
        /// Example: a binding sets TargetVelocityPresent to false. That raises PropertyChanging and
        /// PropertyChanged, both named TargetVelocityPresent, and Dirty is set once in each helper,
        /// twice in total.
        /// </summary>
        public bool TargetVelocityPresent
        {
            get
            {
                return _targetVelocityPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetVelocityPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetVelocityIndex
        {
            get
            {
                return _targetVelocityIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetVelocityIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetVelocitySubIndex
        {
            get
            {
                return _targetVelocitySubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetVelocitySubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetVelocityBitLength
        {
            get
            {
                return _targetVelocityBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetVelocityBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TargetTorque Properties

        /// <summary>
        /// Null is accepted, for instance TargetTorqueIndex = null. The undo entry then carries a
        /// null newValue, the same value that parameter defaults to when omitted.
        /// </summary>
        public bool TargetTorquePresent
        {
            get
            {
                return _targetTorquePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetTorquePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetTorqueIndex
        {
            get
            {
                return _targetTorqueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetTorqueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetTorqueSubIndex
        {
            get
            {
                return _targetTorqueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetTorqueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TargetTorqueBitLength
        {
            get
            {
                return _targetTorqueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _targetTorqueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region DigitalOutputs Properties

        /// <summary>
        /// A PropertyChanged handler might set another property, say DigitalOutputsSubIndex from
        /// inside the DigitalOutputsIndex notification. That nested set pushes its undo entry after
        /// the outer one, because the outer push happened before the outer assignment.
        /// </summary>
        public bool DigitalOutputsPresent
        {
            get
            {
                return _digitalOutputsPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalOutputsPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalOutputsIndex
        {
            get
            {
                return _digitalOutputsIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalOutputsIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalOutputsSubIndex
        {
            get
            {
                return _digitalOutputsSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalOutputsSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalOutputsBitLength
        {
            get
            {
                return _digitalOutputsBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalOutputsBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TorqueOffset Properties

        /// <summary>
        /// Initialize sets TorqueOffsetPresent to false even when it already is false. Because the
        /// setter has no equality check, that still produces an undo entry and both events.
        /// </summary>
        public bool TorqueOffsetPresent
        {
            get
            {
                return _torqueOffsetPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueOffsetPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueOffsetIndex
        {
            get
            {
                return _torqueOffsetIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueOffsetIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueOffsetSubIndex
        {
            get
            {
                return _torqueOffsetSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueOffsetSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueOffsetBitLength
        {
            get
            {
                return _torqueOffsetBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueOffsetBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ModesOfOperation Properties

        /// <summary>
        /// ModesOfOperationBitLength is kept as text like every BitLength. A value such as "8"
        /// stays the string "8" in this control.
        /// </summary>
        public bool ModesOfOperationPresent
        {
            get
            {
                return _modesOfOperationPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationIndex
        {
            get
            {
                return _modesOfOperationIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationSubIndex
        {
            get
            {
                return _modesOfOperationSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationBitLength
        {
            get
            {
                return _modesOfOperationBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region MaxTorque Properties

        /// <summary>
        /// OnNotifyPropertyChanging and OnNotifyPropertyChanged are virtual. A derived control that
        /// overrides them changes the behaviour of this region's setters and of every other setter
        /// at once.
        /// </summary>
        public bool MaxTorquePresent
        {
            get
            {
                return _maxTorquePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxTorquePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxTorqueIndex
        {
            get
            {
                return _maxTorqueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxTorqueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxTorqueSubIndex
        {
            get
            {
                return _maxTorqueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxTorqueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxTorqueBitLength
        {
            get
            {
                return _maxTorqueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxTorqueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region MaxCurrent Properties

        /// <summary>
        /// The getters only return the backing fields. They raise nothing, push nothing and never
        /// touch container, so reads work before Loaded while writes do not.
        /// </summary>
        public bool MaxCurrentPresent
        {
            get
            {
                return _maxCurrentPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxCurrentPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxCurrentIndex
        {
            get
            {
                return _maxCurrentIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxCurrentIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxCurrentSubIndex
        {
            get
            {
                return _maxCurrentSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxCurrentSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string MaxCurrentBitLength
        {
            get
            {
                return _maxCurrentBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _maxCurrentBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ProfileVelocity Properties

        /// <summary>
        /// The order inside each setter is fixed: changing notification plus undo push, then
        /// assignment, then changed notification. Moving the assignment ahead of
        /// OnNotifyPropertyChanging would let PropertyChanging handlers see the new value already.
        /// </summary>
        public bool ProfileVelocityPresent
        {
            get
            {
                return _profileVelocityPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileVelocityPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileVelocityIndex
        {
            get
            {
                return _profileVelocityIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileVelocityIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileVelocitySubIndex
        {
            get
            {
                return _profileVelocitySubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileVelocitySubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileVelocityBitLength
        {
            get
            {
                return _profileVelocityBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileVelocityBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ProfileAcceleration Properties

        /// <summary>
        /// If a PropertyChanging handler throws during a set here, UndoPush and the assignment are
        /// both skipped, so the field and the undo history stay as they were.
        /// </summary>
        public bool ProfileAccelerationPresent
        {
            get
            {
                return _profileAccelerationPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileAccelerationPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileAccelerationIndex
        {
            get
            {
                return _profileAccelerationIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileAccelerationIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileAccelerationSubIndex
        {
            get
            {
                return _profileAccelerationSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileAccelerationSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileAccelerationBitLength
        {
            get
            {
                return _profileAccelerationBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileAccelerationBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ProfileDeceleration Properties

        /// <summary>
        /// If a PropertyChanged handler throws instead, the field is already assigned and the undo
        /// entry already pushed. Only the rest of OnNotifyPropertyChanged is skipped.
        /// </summary>
        public bool ProfileDecelerationPresent
        {
            get
            {
                return _profileDecelerationPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileDecelerationPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileDecelerationIndex
        {
            get
            {
                return _profileDecelerationIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileDecelerationIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileDecelerationSubIndex
        {
            get
            {
                return _profileDecelerationSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileDecelerationSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProfileDecelerationBitLength
        {
            get
            {
                return _profileDecelerationBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _profileDecelerationBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region CusomOutput1 Properties

        /// <summary>
        /// CallerMemberName yields the names CustomOutput1Present, CustomOutput1Index and so on.
        /// Binding paths must use these property names, not the _cusomOutput1 field names.
        /// </summary>
        public bool CustomOutput1Present
        {
            get
            {
                return _cusomOutput1Present;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput1Present = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput1Index
        {
            get
            {
                return _cusomOutput1Index;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput1Index = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput1SubIndex
        {
            get
            {
                return _cusomOutput1SubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput1SubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput1BitLength
        {
            get
            {
                return _cusomOutput1BitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput1BitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region CusomOutput2 Properties

        /// <summary>
        /// Separate fields keep this group apart from CustomOutput1. Nothing copies or compares
        /// values between the two groups.
        /// </summary>
        public bool CustomOutput2Present
        {
            get
            {
                return _cusomOutput2Present;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput2Present = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput2Index
        {
            get
            {
                return _cusomOutput2Index;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput2Index = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput2SubIndex
        {
            get
            {
                return _cusomOutput2SubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput2SubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomOutput2BitLength
        {
            get
            {
                return _cusomOutput2BitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomOutput2BitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TouchProbeControl Properties

        /// <summary>
        /// Initialize resets this group right after CustomOutput2, matching the declaration order
        /// of every group up to here.
        /// </summary>
        public bool TouchProbeControlPresent
        {
            get
            {
                return _touchProbeControlPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeControlPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeControlIndex
        {
            get
            {
                return _touchProbeControlIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeControlIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeControlSubIndex
        {
            get
            {
                return _touchProbeControlSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeControlSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeControlBitLength
        {
            get
            {
                return _touchProbeControlBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeControlBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region StatusWord Properties

        /// <summary>
        /// StatusWordIndex, StatusWordSubIndex and StatusWordBitLength accept text of any length.
        /// Nothing here limits or trims them, so leading or trailing spaces are kept.
        /// </summary>
        public bool StatusWordPresent
        {
            get
            {
                return _statusWordPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _statusWordPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string StatusWordIndex
        {
            get
            {
                return _statusWordIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _statusWordIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string StatusWordSubIndex
        {
            get
            {
                return _statusWordSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _statusWordSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string StatusWordBitLength
        {
            get
            {
                return _statusWordBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _statusWordBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region PositionActualValue Properties

        /// <summary>
        /// Example: Initialize sets PositionActualValuePresent, PositionActualValueIndex,
        /// PositionActualValueSubIndex and PositionActualValueBitLength in that order. That gives
        /// four undo pushes and eight events for this group alone.
        /// </summary>
        public bool PositionActualValuePresent
        {
            get
            {
                return _positionActualValuePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _positionActualValuePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PositionActualValueIndex
        {
            get
            {
                return _positionActualValueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _positionActualValueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PositionActualValueSubIndex
        {
            get
            {
                return _positionActualValueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _positionActualValueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PositionActualValueBitLength
        {
            get
            {
                return _positionActualValueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _positionActualValueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region VelocityActualValue Properties

        /// <summary>
        /// A bound text box writes VelocityActualValueIndex on each update its binding performs,
        /// and each such write adds one more undo entry. How often that happens depends on the
        /// binding, not on this setter.
        /// </summary>
        public bool VelocityActualValuePresent
        {
            get
            {
                return _velocityActualValuePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _velocityActualValuePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string VelocityActualValueIndex
        {
            get
            {
                return _velocityActualValueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _velocityActualValueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string VelocityActualValueSubIndex
        {
            get
            {
                return _velocityActualValueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _velocityActualValueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string VelocityActualValueBitLength
        {
            get
            {
                return _velocityActualValueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _velocityActualValueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TorqueActualValue Properties

        /// <summary>
        /// Dirty is only ever set to true by these setters. Nothing in this control sets it back to
        /// false.
        /// </summary>
        public bool TorqueActualValuePresent
        {
            get
            {
                return _torqueActualValuePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueActualValuePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueActualValueIndex
        {
            get
            {
                return _torqueActualValueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueActualValueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueActualValueSubIndex
        {
            get
            {
                return _torqueActualValueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueActualValueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TorqueActualValueBitLength
        {
            get
            {
                return _torqueActualValueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _torqueActualValueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region CurrentActualValue Properties

        /// <summary>
        /// Setting CurrentActualValueBitLength to "" when it is null counts as a change from null
        /// to an empty string. Both values are stored as given, with no normalising between them.
        /// </summary>
        public bool CurrentActualValuePresent
        {
            get
            {
                return _currentActualValuePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _currentActualValuePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CurrentActualValueIndex
        {
            get
            {
                return _currentActualValueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _currentActualValueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CurrentActualValueSubIndex
        {
            get
            {
                return _currentActualValueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _currentActualValueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CurrentActualValueBitLength
        {
            get
            {
                return _currentActualValueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _currentActualValueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region DigitalInputs Properties

        /// <summary>
        /// Example: filling the Index, SubIndex and BitLength of this group and then setting
        /// DigitalInputsPresent gives four undo entries, in the order the writes happen.
        /// </summary>
        public bool DigitalInputsPresent
        {
            get
            {
                return _digitalInputsPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalInputsPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalInputsIndex
        {
            get
            {
                return _digitalInputsIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalInputsIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalInputsSubIndex
        {
            get
            {
                return _digitalInputsSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalInputsSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DigitalInputsBitLength
        {
            get
            {
                return _digitalInputsBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _digitalInputsBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ModesOfOperationDisplay Properties

        /// <summary>
        /// This group has its own fields, separate from ModesOfOperation. Nothing copies
        /// ModesOfOperationIndex into ModesOfOperationDisplayIndex or compares the two.
        /// </summary>
        public bool ModesOfOperationDisplayPresent
        {
            get
            {
                return _modesOfOperationDisplayPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationDisplayPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationDisplayIndex
        {
            get
            {
                return _modesOfOperationDisplayIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationDisplayIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationDisplaySubIndex
        {
            get
            {
                return _modesOfOperationDisplaySubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationDisplaySubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ModesOfOperationDisplayBitLength
        {
            get
            {
                return _modesOfOperationDisplayBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _modesOfOperationDisplayBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region TouchProbeStatus Properties

        /// <summary>
        /// Setting TouchProbeStatusPresent to true and then back to false leaves the value
        /// unchanged. It still adds two undo entries and raises four events.
        /// </summary>
        public bool TouchProbeStatusPresent
        {
            get
            {
                return _touchProbeStatusPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeStatusPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeStatusIndex
        {
            get
            {
                return _touchProbeStatusIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeStatusIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeStatusSubIndex
        {
            get
            {
                return _touchProbeStatusSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeStatusSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string TouchProbeStatusBitLength
        {
            get
            {
                return _touchProbeStatusBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _touchProbeStatusBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region AdditionalPositionActualValue Properties

        /// <summary>
        /// This group is separate from PositionActualValue, with its own four fields and
        /// notifications. A set on one never notifies for the other.
        /// </summary>
        public bool AdditionalPositionActualValuePresent
        {
            get
            {
                return _additionalPositionActualValuePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _additionalPositionActualValuePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string AdditionalPositionActualValueIndex
        {
            get
            {
                return _additionalPositionActualValueIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _additionalPositionActualValueIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string AdditionalPositionActualValueSubIndex
        {
            get
            {
                return _additionalPositionActualValueSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _additionalPositionActualValueSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string AdditionalPositionActualValueBitLength
        {
            get
            {
                return _additionalPositionActualValueBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _additionalPositionActualValueBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region FollowingError Properties

        /// <summary>
        /// FollowingErrorPresent = true neither requires nor fills FollowingErrorIndex, which may
        /// still be null or empty.
        /// </summary>
        public bool FollowingErrorPresent
        {
            get
            {
                return _followingErrorPresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _followingErrorPresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string FollowingErrorIndex
        {
            get
            {
                return _followingErrorIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _followingErrorIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string FollowingErrorSubIndex
        {
            get
            {
                return _followingErrorSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _followingErrorSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string FollowingErrorBitLength
        {
            get
            {
                return _followingErrorBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _followingErrorBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ProbePositive Properties

        /// <summary>
        /// Example: ProbePositiveSubIndex = "1" raises PropertyChanging for ProbePositiveSubIndex
        /// and pushes UndoElement(this, "ProbePositiveSubIndex", "1"). It then stores "1" and
        /// raises PropertyChanged for ProbePositiveSubIndex.
        /// </summary>
        public bool ProbePositivePresent
        {
            get
            {
                return _probePositivePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probePositivePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbePositiveIndex
        {
            get
            {
                return _probePositiveIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probePositiveIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbePositiveSubIndex
        {
            get
            {
                return _probePositiveSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probePositiveSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbePositiveBitLength
        {
            get
            {
                return _probePositiveBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probePositiveBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region ProbeNegative Properties

        /// <summary>
        /// This group is independent of ProbePositive. Setting one group never notifies or pushes
        /// undo for the other.
        /// </summary>
        public bool ProbeNegativePresent
        {
            get
            {
                return _probeNegativePresent;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probeNegativePresent = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbeNegativeIndex
        {
            get
            {
                return _probeNegativeIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probeNegativeIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbeNegativeSubIndex
        {
            get
            {
                return _probeNegativeSubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probeNegativeSubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ProbeNegativeBitLength
        {
            get
            {
                return _probeNegativeBitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _probeNegativeBitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region CusomInput1 Properties

        /// <summary>
        /// Notifications for this group use the CustomInput1 property names, while the fields keep
        /// their _cusomInput1 names.
        /// </summary>
        public bool CustomInput1Present
        {
            get
            {
                return _cusomInput1Present;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput1Present = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput1Index
        {
            get
            {
                return _cusomInput1Index;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput1Index = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput1SubIndex
        {
            get
            {
                return _cusomInput1SubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput1SubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput1BitLength
        {
            get
            {
                return _cusomInput1BitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput1BitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        #region CusomInput2 Properties

        /// <summary>
        /// Example: CustomInput2Present = true followed by CustomInput2Index = "" gives two undo
        /// entries, for CustomInput2Present and then CustomInput2Index.
        /// </summary>
        public bool CustomInput2Present
        {
            get
            {
                return _cusomInput2Present;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput2Present = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput2Index
        {
            get
            {
                return _cusomInput2Index;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput2Index = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput2SubIndex
        {
            get
            {
                return _cusomInput2SubIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput2SubIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string CustomInput2BitLength
        {
            get
            {
                return _cusomInput2BitLength;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _cusomInput2BitLength = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion


        /// <summary>
        /// Puts all 29 groups back to Present false and empty strings by calling the setters, not
        /// the fields. Each of the 116 assignments therefore raises PropertyChanging and
        /// PropertyChanged, makes its own UndoPush call and sets Dirty. Like every setter it needs
        /// container, so it can only run after UserControl_Loaded has found a MainWindow.
        /// </summary>
        public void Initialize()
        {
            // Strings become "" rather than staying null as the fields start out, so after a reset
            // every bound text reads as empty text.
            ControlWordPresent = false;
            ControlWordIndex = "";
            ControlWordSubIndex = "";
            ControlWordBitLength = "";

            TargetPositionPresent = false;
            TargetPositionIndex = "";
            TargetPositionSubIndex = "";
            TargetPositionBitLength = "";

            TargetVelocityPresent = false;
            TargetVelocityIndex = "";
            TargetVelocitySubIndex = "";
            TargetVelocityBitLength = "";

            TargetTorquePresent = false;
            TargetTorqueIndex = "";
            TargetTorqueSubIndex = "";
            TargetTorqueBitLength = "";

            DigitalOutputsPresent = false;
            DigitalOutputsIndex = "";
            DigitalOutputsSubIndex = "";
            DigitalOutputsBitLength = "";

            TorqueOffsetPresent = false;
            TorqueOffsetIndex = "";
            TorqueOffsetSubIndex = "";
            TorqueOffsetBitLength = "";

            ModesOfOperationPresent = false;
            ModesOfOperationIndex = "";
            ModesOfOperationSubIndex = "";
            ModesOfOperationBitLength = "";

            MaxTorquePresent = false;
            MaxTorqueIndex = "";
            MaxTorqueSubIndex = "";
            MaxTorqueBitLength = "";

            MaxCurrentPresent = false;
            MaxCurrentIndex = "";
            MaxCurrentSubIndex = "";
            MaxCurrentBitLength = "";

            ProfileVelocityPresent = false;
            ProfileVelocityIndex = "";
            ProfileVelocitySubIndex = "";
            ProfileVelocityBitLength = "";

            ProfileAccelerationPresent = false;
            ProfileAccelerationIndex = "";
            ProfileAccelerationSubIndex = "";
            ProfileAccelerationBitLength = "";

            ProfileDecelerationPresent = false;
            ProfileDecelerationIndex = "";
            ProfileDecelerationSubIndex = "";
            ProfileDecelerationBitLength = "";

            CustomOutput1Present = false;
            CustomOutput1Index = "";
            CustomOutput1SubIndex = "";
            CustomOutput1BitLength = "";

            CustomOutput2Present = false;
            CustomOutput2Index = "";
            CustomOutput2SubIndex = "";
            CustomOutput2BitLength = "";

            TouchProbeControlPresent = false;
            TouchProbeControlIndex = "";
            TouchProbeControlSubIndex = "";
            TouchProbeControlBitLength = "";

            StatusWordPresent = false;
            StatusWordIndex = "";
            StatusWordSubIndex = "";
            StatusWordBitLength = "";

            PositionActualValuePresent = false;
            PositionActualValueIndex = "";
            PositionActualValueSubIndex = "";
            PositionActualValueBitLength = "";

            VelocityActualValuePresent = false;
            VelocityActualValueIndex = "";
            VelocityActualValueSubIndex = "";
            VelocityActualValueBitLength = "";

            TorqueActualValuePresent = false;
            TorqueActualValueIndex = "";
            TorqueActualValueSubIndex = "";
            TorqueActualValueBitLength = "";

            CurrentActualValuePresent = false;
            CurrentActualValueIndex = "";
            CurrentActualValueSubIndex = "";
            CurrentActualValueBitLength = "";

            // Reset here, before DigitalInputs, although DigitalInputs is declared first. Handlers
            // that depend on notification order see this order.
            AdditionalPositionActualValuePresent = false;
            AdditionalPositionActualValueIndex = "";
            AdditionalPositionActualValueSubIndex = "";
            AdditionalPositionActualValueBitLength = "";

            DigitalInputsPresent = false;
            DigitalInputsIndex = "";
            DigitalInputsSubIndex = "";
            DigitalInputsBitLength = "";

            // TouchProbeStatus is reset before ModesOfOperationDisplay, the reverse of their
            // declaration order.
            TouchProbeStatusPresent = false;
            TouchProbeStatusIndex = "";
            TouchProbeStatusSubIndex = "";
            TouchProbeStatusBitLength = "";

            ModesOfOperationDisplayPresent = false;
            ModesOfOperationDisplayIndex = "";
            ModesOfOperationDisplaySubIndex = "";
            ModesOfOperationDisplayBitLength = "";

            FollowingErrorPresent = false;
            FollowingErrorIndex = "";
            FollowingErrorSubIndex = "";
            FollowingErrorBitLength = "";

            ProbePositivePresent = false;
            ProbePositiveIndex = "";
            ProbePositiveSubIndex = "";
            ProbePositiveBitLength = "";

            ProbeNegativePresent = false;
            ProbeNegativeIndex = "";
            ProbeNegativeSubIndex = "";
            ProbeNegativeBitLength = "";

            CustomInput1Present = false;
            CustomInput1Index = "";
            CustomInput1SubIndex = "";
            CustomInput1BitLength = "";

            // Final group of the reset. The PropertyChanged for CustomInput2BitLength is the last
            // event Initialize raises.
            CustomInput2Present = false;
            CustomInput2Index = "";
            CustomInput2SubIndex = "";
            CustomInput2BitLength = "";
        }


        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check and works with no
        /// subscribers. WPF bindings subscribe here to learn of changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Called last in every setter. propertyName comes from CallerMemberName, e.g. "RxPdoIndex"
        /// when called from that setter. An explicit null would tell WPF bindings that all
        /// properties changed.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Handlers run synchronously, before Dirty is set below.
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            // This is the second Dirty write of the set. The first, in OnNotifyPropertyChanging,
            // has already run, so if container were null the setter would have thrown before
            // reaching here.
            container.Dirty = true;
        }


        /// <summary>
        /// Also seeded with an empty delegate, so raising it never fails for lack of subscribers.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging = delegate { };

        /// <summary>
        /// Called first in every setter. newValue is the first parameter, so setters pass value
        /// positionally and leave propertyName to CallerMemberName. A bool value arrives boxed as
        /// an object, a string as is.
        /// </summary>
        protected virtual void OnNotifyPropertyChanging(object newValue = null, [CallerMemberName] string propertyName = null)
        {
            // Only the name is passed. The new value travels solely in the UndoElement pushed
            // below.
            PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            // Every set reaches this call with the control, the property name and the incoming
            // value, including resets from Initialize and repeats of an unchanged value. What
            // UndoRedo keeps from them is up to UndoRedo.
            UndoRedo.UndoPush(new UndoElement(this, propertyName, newValue));
            // First Dirty write of the set, made before the field changes. With container null, as
            // before Loaded, this line throws NullReferenceException and the field stays
            // unassigned.
            container.Dirty = true;
        }

        /// <summary>
        /// Loaded handler. It resolves the hosting window once the control is in a visual tree,
        /// which is the earliest point where the setters can run without container being null.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns the Window containing this control, or null outside one.
            // The as cast also gives null when that window is not a MainWindow. Loaded can fire
            // again after re-parenting, and each time the lookup is redone.
            container = Window.GetWindow(this) as MainWindow;
        }
    }
}
