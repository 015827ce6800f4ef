/*
 * Holds the state behind a WPF user control: for each of 29 named entries, a presence flag plus
 * offset, sub-offset and bit-length strings, along with IsDrive, InputLength and OutputLength. The
 * control is its own DataContext, so its XAML binds directly to these properties. Every setter
 * except IsDrive first calls OnNotifyPropertyChanging, which raises PropertyChanging, pushes an
 * UndoElement onto UndoRedo and flags the host MainWindow dirty; the setter then stores the value
 * and calls OnNotifyPropertyChanged. The host window is looked up only when Loaded fires, so edits
 * made before that leave no Dirty mark. Initialize blanks all 29 entries and then empties both
 * undo and redo history.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for PDOStaticUserControl.xaml
    /// </summary>
    public partial class PDOStaticUserControl : UserControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        //Parent object for undo redo 
        private MainWindow container;
        /// <summary>
        /// Builds the XAML-defined tree. The container field stays null here and is filled only by
        /// UserControl_Loaded.
        /// </summary>
        public PDOStaticUserControl()
        {
            InitializeComponent();
            // Bindings in the XAML with no explicit source resolve against this object, so a
            // binding path such as ControlWordOffset reaches the property of that name below and
            // goes through its setter on edit.
            this.DataContext = this;
        }

        //Used for chaning look of user controll 
        //This is a local variable ( not dependency variable ) for this userControl
        private bool _IsDrive;
        /// <summary>
        /// Only this property's setter skips OnNotifyPropertyChanging, so changes to it raise no
        /// PropertyChanging and add nothing to undo history. They still reach
        /// OnNotifyPropertyChanged, so once the control is loaded they do mark the window dirty.
        /// </summary>
        public bool IsDrive
        {
            get { return _IsDrive; }
            set
            { _IsDrive = value; OnNotifyPropertyChanged(); }
        }

        //Used for chaning look of user controll
        private string _inputLength;
        /// <summary>
        /// Unlike IsDrive, this goes through the undo path. Initialize does not reset it, so its
        /// value survives a reset.
        /// </summary>
        public string InputLength
        {
            get { return _inputLength; }
            // Order matters here and in every setter like it: PropertyChanging and the undo push
            // run while the getter still returns the old value, and PropertyChanged runs after the
            // field holds the new one.
            set { OnNotifyPropertyChanging(value); _inputLength = value; OnNotifyPropertyChanged(); }
        }

        //Used for chaning look of user controll
        private string _outputLength;
        /// <summary>
        /// Same undo and dirty path as InputLength, and likewise untouched by Initialize.
        /// </summary>
        public string OutputLength
        {
            get { return _outputLength; }
            set { OnNotifyPropertyChanging(value); _outputLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ControlWord 
        private bool _controlWordPresent;
        /// <summary>
        /// First of 29 four-property groups: a bool flag plus Offset, SubOffset and BitLength
        /// strings. The bool is boxed into the object parameter of OnNotifyPropertyChanging before
        /// it reaches the UndoElement.
        /// </summary>
        public bool ControlWordPresent
        {
            get { return _controlWordPresent; }
            // No equality check: assigning false when the flag is already false still pushes an
            // undo element, raises both events and sets Dirty.
            set { OnNotifyPropertyChanging(value); _controlWordPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ControlWord 
        private string _controlWordOffset;
        /// <summary>
        /// The string is stored exactly as given, with no parsing or range check; any text, "" or
        /// null is accepted.
        /// </summary>
        public string ControlWordOffset
        {
            get { return _controlWordOffset; }
            set
            {
                // Three steps in one line. CallerMemberName fills propertyName with
                // "ControlWordOffset" for both calls because they are made from inside this
                // property's setter.
                OnNotifyPropertyChanging(value); _controlWordOffset = value; OnNotifyPropertyChanged();
            }
        }

        //Use for ControlWord 
        private string _controlWordSubOffset;
        /// <summary>
        /// Before Initialize has run, this and every other string in the groups is null; after
        /// Initialize it is "".
        /// </summary>
        public string ControlWordSubOffset
        {
            get { return _controlWordSubOffset; }
            set { OnNotifyPropertyChanging(value); _controlWordSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ControlWord 
        private string _controlWordBitLength;
        /// <summary>
        /// Trace for value "16": OnNotifyPropertyChanging("16") raises
        /// PropertyChanging("ControlWordBitLength") and pushes UndoElement(this,
        /// "ControlWordBitLength", "16"), then sets Dirty if a window is attached; the field
        /// becomes "16"; OnNotifyPropertyChanged raises PropertyChanged("ControlWordBitLength") and
        /// sets Dirty again.
        /// </summary>
        public string ControlWordBitLength
        {
            get { return _controlWordBitLength; }
            // The UndoElement is built from the incoming value and the property name; the old
            // value is not passed to it, only still readable through the getter at that moment.
            set { OnNotifyPropertyChanging(value); _controlWordBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetPosition
        private bool _targetPositionPresent;
        /// <summary>
        /// Second group, same shape and same setter order as the ControlWord group.
        /// </summary>
        public bool TargetPositionPresent
        {
            get { return _targetPositionPresent; }
            set { OnNotifyPropertyChanging(value); _targetPositionPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetPosition 
        private string _targetPositionOffset;
        /// <summary>
        /// Stored as text; whatever base or format it is written in is not checked here.
        /// </summary>
        public string TargetPositionOffset
        {
            get { return _targetPositionOffset; }
            set { OnNotifyPropertyChanging(value); _targetPositionOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetPosition 
        private string _targetPositionSubOffset;
        /// <summary>
        /// Kept independent of TargetPositionOffset; neither setter reads or updates the other.
        /// </summary>
        public string TargetPositionSubOffset
        {
            get { return _targetPositionSubOffset; }
            set { OnNotifyPropertyChanging(value); _targetPositionSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetPosition 
        private string _targetPositionBitLength;
        /// <summary>
        /// Setting it pushes exactly one UndoElement, named "TargetPositionBitLength".
        /// </summary>
        public string TargetPositionBitLength
        {
            get { return _targetPositionBitLength; }
            set { OnNotifyPropertyChanging(value); _targetPositionBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetVelocity
        private bool _targetVelocityPresent;
        /// <summary>
        /// Flag for the TargetVelocity group; a true value here does not require the three strings
        /// below to be filled.
        /// </summary>
        public bool TargetVelocityPresent
        {
            get { return _targetVelocityPresent; }
            set { OnNotifyPropertyChanging(value); _targetVelocityPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetVelocity 
        private string _targetVelocityOffset;
        public string TargetVelocityOffset
        {
            get { return _targetVelocityOffset; }
            set { OnNotifyPropertyChanging(value); _targetVelocityOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetVelocity 
        private string _targetVelocitySubOffset;
        public string TargetVelocitySubOffset
        {
            get { return _targetVelocitySubOffset; }
            set { OnNotifyPropertyChanging(value); _targetVelocitySubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetVelocity 
        private string _targetVelocityBitLength;
        public string TargetVelocityBitLength
        {
            get { return _targetVelocityBitLength; }
            set { OnNotifyPropertyChanging(value); _targetVelocityBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetTorque
        private bool _targetTorquePresent;
        /// <summary>
        /// Flag for the TargetTorque group. Nothing in this class ties a flag to its strings, so
        /// setting it false leaves the offset, sub-offset and bit length as they were.
        /// </summary>
        public bool TargetTorquePresent
        {
            get { return _targetTorquePresent; }
            set { OnNotifyPropertyChanging(value); _targetTorquePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetTorque 
        private string _targetTorqueOffset;
        public string TargetTorqueOffset
        {
            get { return _targetTorqueOffset; }
            set { OnNotifyPropertyChanging(value); _targetTorqueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetTorque 
        private string _targetTorqueSubOffset;
        public string TargetTorqueSubOffset
        {
            get { return _targetTorqueSubOffset; }
            set { OnNotifyPropertyChanging(value); _targetTorqueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TargetTorque 
        private string _targetTorqueBitLength;
        public string TargetTorqueBitLength
        {
            get { return _targetTorqueBitLength; }
            set { OnNotifyPropertyChanging(value); _targetTorqueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalOutputs
        private bool _digitalOutputsPresent;
        /// <summary>
        /// Flag for the DigitalOutputs group; reset to false by Initialize like every other group
        /// flag.
        /// </summary>
        public bool DigitalOutputsPresent
        {
            get { return _digitalOutputsPresent; }
            set { OnNotifyPropertyChanging(value); _digitalOutputsPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalOutputs 
        private string _digitalOutputsOffset;
        public string DigitalOutputsOffset
        {
            get { return _digitalOutputsOffset; }
            set { OnNotifyPropertyChanging(value); _digitalOutputsOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalOutputs 
        private string _digitalOutputsSubOffset;
        public string DigitalOutputsSubOffset
        {
            get { return _digitalOutputsSubOffset; }
            set { OnNotifyPropertyChanging(value); _digitalOutputsSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalOutputs 
        private string _digitalOutputsBitLength;
        public string DigitalOutputsBitLength
        {
            get { return _digitalOutputsBitLength; }
            set { OnNotifyPropertyChanging(value); _digitalOutputsBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueOffset
        private bool _torqueOffsetPresent;
        /// <summary>
        /// Flag for the TorqueOffset group; the property name TorqueOffsetOffset below is the
        /// Offset member of this group.
        /// </summary>
        public bool TorqueOffsetPresent
        {
            get { return _torqueOffsetPresent; }
            set { OnNotifyPropertyChanging(value); _torqueOffsetPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueOffset 
        private string _torqueOffsetOffset;
        /// <summary>
        /// Offset member of the TorqueOffset group, named by the same pattern as every other group.
        /// </summary>
        public string TorqueOffsetOffset
        {
            get { return _torqueOffsetOffset; }
            set { OnNotifyPropertyChanging(value); _torqueOffsetOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueOffset 
        private string _torqueOffsetSubOffset;
        public string TorqueOffsetSubOffset
        {
            get { return _torqueOffsetSubOffset; }
            set { OnNotifyPropertyChanging(value); _torqueOffsetSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueOffset 
        private string _torqueOffsetBitLength;
        public string TorqueOffsetBitLength
        {
            get { return _torqueOffsetBitLength; }
            set { OnNotifyPropertyChanging(value); _torqueOffsetBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperation
        private bool _modesOfOperationPresent;
        /// <summary>
        /// Flag for the ModesOfOperation group, distinct from the ModesOfOperationDisplay group
        /// further down; each has its own four properties.
        /// </summary>
        public bool ModesOfOperationPresent
        {
            get { return _modesOfOperationPresent; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperation 
        private string _modesOfOperationOffset;
        public string ModesOfOperationOffset
        {
            get { return _modesOfOperationOffset; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperation 
        private string _modesOfOperationSubOffset;
        public string ModesOfOperationSubOffset
        {
            get { return _modesOfOperationSubOffset; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperation 
        private string _modesOfOperationBitLength;
        public string ModesOfOperationBitLength
        {
            get { return _modesOfOperationBitLength; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxTorque
        private bool _maxTorquePresent;
        /// <summary>
        /// Flag for the MaxTorque group.
        /// </summary>
        public bool MaxTorquePresent
        {
            get { return _maxTorquePresent; }
            set { OnNotifyPropertyChanging(value); _maxTorquePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxTorque 
        private string _maxTorqueOffset;
        public string MaxTorqueOffset
        {
            get { return _maxTorqueOffset; }
            set { OnNotifyPropertyChanging(value); _maxTorqueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxTorque 
        private string _maxTorqueSubOffset;
        public string MaxTorqueSubOffset
        {
            get { return _maxTorqueSubOffset; }
            set { OnNotifyPropertyChanging(value); _maxTorqueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxTorque 
        private string _maxTorqueBitLength;
        public string MaxTorqueBitLength
        {
            get { return _maxTorqueBitLength; }
            set { OnNotifyPropertyChanging(value); _maxTorqueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxCurrent
        private bool _maxCurrentPresent;
        /// <summary>
        /// Flag for the MaxCurrent group.
        /// </summary>
        public bool MaxCurrentPresent
        {
            get { return _maxCurrentPresent; }
            set { OnNotifyPropertyChanging(value); _maxCurrentPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxCurrent 
        private string _maxCurrentOffset;
        public string MaxCurrentOffset
        {
            get { return _maxCurrentOffset; }
            set { OnNotifyPropertyChanging(value); _maxCurrentOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxCurrent 
        private string _maxCurrentSubOffset;
        public string MaxCurrentSubOffset
        {
            get { return _maxCurrentSubOffset; }
            set { OnNotifyPropertyChanging(value); _maxCurrentSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for MaxCurrent 
        private string _maxCurrentBitLength;
        public string MaxCurrentBitLength
        {
            get { return _maxCurrentBitLength; }
            set { OnNotifyPropertyChanging(value); _maxCurrentBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileVelocity
        private bool _profileVelocityPresent;
        /// <summary>
        /// Flag for the ProfileVelocity group, first of three Profile groups with identical
        /// setters.
        /// </summary>
        public bool ProfileVelocityPresent
        {
            get { return _profileVelocityPresent; }
            set { OnNotifyPropertyChanging(value); _profileVelocityPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileVelocity 
        private string _profileVelocityOffset;
        public string ProfileVelocityOffset
        {
            get { return _profileVelocityOffset; }
            set { OnNotifyPropertyChanging(value); _profileVelocityOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileVelocity 
        private string _profileVelocitySubOffset;
        public string ProfileVelocitySubOffset
        {
            get { return _profileVelocitySubOffset; }
            set { OnNotifyPropertyChanging(value); _profileVelocitySubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileVelocity 
        private string _profileVelocityBitLength;
        public string ProfileVelocityBitLength
        {
            get { return _profileVelocityBitLength; }
            set { OnNotifyPropertyChanging(value); _profileVelocityBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileAcceleration
        private bool _profileAccelerationPresent;
        /// <summary>
        /// Flag for the ProfileAcceleration group.
        /// </summary>
        public bool ProfileAccelerationPresent
        {
            get { return _profileAccelerationPresent; }
            set { OnNotifyPropertyChanging(value); _profileAccelerationPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileAcceleration 
        private string _profileAccelerationOffset;
        public string ProfileAccelerationOffset
        {
            get { return _profileAccelerationOffset; }
            set { OnNotifyPropertyChanging(value); _profileAccelerationOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileAcceleration 
        private string _profileAccelerationSubOffset;
        public string ProfileAccelerationSubOffset
        {
            get { return _profileAccelerationSubOffset; }
            set { OnNotifyPropertyChanging(value); _profileAccelerationSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileAcceleration 
        private string _profileAccelerationBitLength;
        public string ProfileAccelerationBitLength
        {
            get { return _profileAccelerationBitLength; }
            set { OnNotifyPropertyChanging(value); _profileAccelerationBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileDeceleration
        private bool _profileDecelerationPresent;
        /// <summary>
        /// Flag for the ProfileDeceleration group.
        /// </summary>
        public bool ProfileDecelerationPresent
        {
            get { return _profileDecelerationPresent; }
            set { OnNotifyPropertyChanging(value); _profileDecelerationPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileDeceleration 
        private string _profileDecelerationOffset;
        public string ProfileDecelerationOffset
        {
            get { return _profileDecelerationOffset; }
            set { OnNotifyPropertyChanging(value); _profileDecelerationOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileDeceleration 
        private string _profileDecelerationSubOffset;
        public string ProfileDecelerationSubOffset
        {
            get { return _profileDecelerationSubOffset; }
            set { OnNotifyPropertyChanging(value); _profileDecelerationSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProfileDeceleration 
        private string _profileDecelerationBitLength;
        public string ProfileDecelerationBitLength
        {
            get { return _profileDecelerationBitLength; }
            set { OnNotifyPropertyChanging(value); _profileDecelerationBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput1
        private bool _customOutput1Present;
        /// <summary>
        /// Flag for the CustomOutput1 group; CustomOutput2 follows with the same shape.
        /// </summary>
        public bool CustomOutput1Present
        {
            get { return _customOutput1Present; }
            set { OnNotifyPropertyChanging(value); _customOutput1Present = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput1 
        private string _customOutput1Offset;
        public string CustomOutput1Offset
        {
            get { return _customOutput1Offset; }
            set { OnNotifyPropertyChanging(value); _customOutput1Offset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput1 
        private string _customOutput1SubOffset;
        public string CustomOutput1SubOffset
        {
            get { return _customOutput1SubOffset; }
            set { OnNotifyPropertyChanging(value); _customOutput1SubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput1 
        private string _customOutput1BitLength;
        public string CustomOutput1BitLength
        {
            get { return _customOutput1BitLength; }
            set { OnNotifyPropertyChanging(value); _customOutput1BitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput2
        private bool _customOutput2Present;
        /// <summary>
        /// Flag for the CustomOutput2 group.
        /// </summary>
        public bool CustomOutput2Present
        {
            get { return _customOutput2Present; }
            set { OnNotifyPropertyChanging(value); _customOutput2Present = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput2 
        private string _customOutput2Offset;
        public string CustomOutput2Offset
        {
            get { return _customOutput2Offset; }
            set { OnNotifyPropertyChanging(value); _customOutput2Offset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput2 
        private string _customOutput2SubOffset;
        public string CustomOutput2SubOffset
        {
            get { return _customOutput2SubOffset; }
            set { OnNotifyPropertyChanging(value); _customOutput2SubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomOutput2 
        private string _customOutput2BitLength;
        public string CustomOutput2BitLength
        {
            get { return _customOutput2BitLength; }
            set { OnNotifyPropertyChanging(value); _customOutput2BitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeControl
        private bool _touchProbeControlPresent;
        /// <summary>
        /// Flag for the TouchProbeControl group, the last group Initialize resets before
        /// StatusWord.
        /// </summary>
        public bool TouchProbeControlPresent
        {
            get { return _touchProbeControlPresent; }
            set { OnNotifyPropertyChanging(value); _touchProbeControlPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeControl 
        private string _touchProbeControlOffset;
        public string TouchProbeControlOffset
        {
            get { return _touchProbeControlOffset; }
            set { OnNotifyPropertyChanging(value); _touchProbeControlOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeControl 
        private string _touchProbeControlSubOffset;
        public string TouchProbeControlSubOffset
        {
            get { return _touchProbeControlSubOffset; }
            set { OnNotifyPropertyChanging(value); _touchProbeControlSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeControl 
        private string _touchProbeControlBitLength;
        public string TouchProbeControlBitLength
        {
            get { return _touchProbeControlBitLength; }
            set { OnNotifyPropertyChanging(value); _touchProbeControlBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for StatusWord
        private bool _statusWordPresent;
        /// <summary>
        /// Flag for the StatusWord group, the first of the 14 groups declared from here to the end
        /// of the class.
        /// </summary>
        public bool StatusWordPresent
        {
            get { return _statusWordPresent; }
            set { OnNotifyPropertyChanging(value); _statusWordPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for StatusWord 
        private string _statusWordOffset;
        public string StatusWordOffset
        {
            get { return _statusWordOffset; }
            set { OnNotifyPropertyChanging(value); _statusWordOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for StatusWord 
        private string _statusWordSubOffset;
        public string StatusWordSubOffset
        {
            get { return _statusWordSubOffset; }
            set { OnNotifyPropertyChanging(value); _statusWordSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for StatusWord 
        private string _statusWordBitLength;
        public string StatusWordBitLength
        {
            get { return _statusWordBitLength; }
            set { OnNotifyPropertyChanging(value); _statusWordBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for PositionActualValue
        private bool _positionActualValuePresent;
        /// <summary>
        /// Flag for the PositionActualValue group; AdditionalPositionActualValue further down is a
        /// separate group.
        /// </summary>
        public bool PositionActualValuePresent
        {
            get { return _positionActualValuePresent; }
            set { OnNotifyPropertyChanging(value); _positionActualValuePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for PositionActualValue 
        private string _positionActualValueOffset;
        public string PositionActualValueOffset
        {
            get { return _positionActualValueOffset; }
            set { OnNotifyPropertyChanging(value); _positionActualValueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for PositionActualValue 
        private string _positionActualValueSubOffset;
        public string PositionActualValueSubOffset
        {
            get { return _positionActualValueSubOffset; }
            set { OnNotifyPropertyChanging(value); _positionActualValueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for PositionActualValue 
        private string _positionActualValueBitLength;
        public string PositionActualValueBitLength
        {
            get { return _positionActualValueBitLength; }
            set { OnNotifyPropertyChanging(value); _positionActualValueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for VelocityActualValue
        private bool _velocityActualValuePresent;
        /// <summary>
        /// Flag for the VelocityActualValue group.
        /// </summary>
        public bool VelocityActualValuePresent
        {
            get { return _velocityActualValuePresent; }
            set { OnNotifyPropertyChanging(value); _velocityActualValuePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for VelocityActualValue 
        private string _velocityActualValueOffset;
        public string VelocityActualValueOffset
        {
            get { return _velocityActualValueOffset; }
            set { OnNotifyPropertyChanging(value); _velocityActualValueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for VelocityActualValue 
        private string _velocityActualValueSubOffset;
        public string VelocityActualValueSubOffset
        {
            get { return _velocityActualValueSubOffset; }
            set { OnNotifyPropertyChanging(value); _velocityActualValueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for VelocityActualValue 
        private string _velocityActualValueBitLength;
        public string VelocityActualValueBitLength
        {
            get { return _velocityActualValueBitLength; }
            set { OnNotifyPropertyChanging(value); _velocityActualValueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueActualValue
        private bool _torqueActualValuePresent;
        /// <summary>
        /// Flag for the TorqueActualValue group.
        /// </summary>
        public bool TorqueActualValuePresent
        {
            get { return _torqueActualValuePresent; }
            set { OnNotifyPropertyChanging(value); _torqueActualValuePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueActualValue 
        private string _torqueActualValueOffset;
        public string TorqueActualValueOffset
        {
            get { return _torqueActualValueOffset; }
            set { OnNotifyPropertyChanging(value); _torqueActualValueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueActualValue 
        private string _torqueActualValueSubOffset;
        public string TorqueActualValueSubOffset
        {
            get { return _torqueActualValueSubOffset; }
            set { OnNotifyPropertyChanging(value); _torqueActualValueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TorqueActualValue 
        private string _torqueActualValueBitLength;
        public string TorqueActualValueBitLength
        {
            get { return _torqueActualValueBitLength; }
            set { OnNotifyPropertyChanging(value); _torqueActualValueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for CurrentActualValue
        private bool _currentActualValuePresent;
        /// <summary>
        /// Flag for the CurrentActualValue group.
        /// </summary>
        public bool CurrentActualValuePresent
        {
            get { return _currentActualValuePresent; }
            set { OnNotifyPropertyChanging(value); _currentActualValuePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for CurrentActualValue 
        private string _currentActualValueOffset;
        public string CurrentActualValueOffset
        {
            get { return _currentActualValueOffset; }
            set { OnNotifyPropertyChanging(value); _currentActualValueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CurrentActualValue 
        private string _currentActualValueSubOffset;
        public string CurrentActualValueSubOffset
        {
            get { return _currentActualValueSubOffset; }
            set { OnNotifyPropertyChanging(value); _currentActualValueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CurrentActualValue 
        private string _currentActualValueBitLength;
        public string CurrentActualValueBitLength
        {
            get { return _currentActualValueBitLength; }
            set { OnNotifyPropertyChanging(value); _currentActualValueBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalInputs
        private bool _digitalInputsPresent;
        /// <summary>
        /// Flag for the DigitalInputs group.
        /// </summary>
        public bool DigitalInputsPresent
        {
            get { return _digitalInputsPresent; }
            set { OnNotifyPropertyChanging(value); _digitalInputsPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalInputs 
        private string _digitalInputsOffset;
        public string DigitalInputsOffset
        {
            get { return _digitalInputsOffset; }
            set { OnNotifyPropertyChanging(value); _digitalInputsOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalInputs 
        private string _digitalInputsSubOffset;
        public string DigitalInputsSubOffset
        {
            get { return _digitalInputsSubOffset; }
            set { OnNotifyPropertyChanging(value); _digitalInputsSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for DigitalInputs 
        private string _digitalInputsBitLength;
        public string DigitalInputsBitLength
        {
            get { return _digitalInputsBitLength; }
            set { OnNotifyPropertyChanging(value); _digitalInputsBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperationDisplay
        private bool _modesOfOperationDisplayPresent;
        /// <summary>
        /// Flag for the ModesOfOperationDisplay group, separate from the ModesOfOperation group
        /// above.
        /// </summary>
        public bool ModesOfOperationDisplayPresent
        {
            get { return _modesOfOperationDisplayPresent; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationDisplayPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperationDisplay 
        private string _modesOfOperationDisplayOffset;
        public string ModesOfOperationDisplayOffset
        {
            get { return _modesOfOperationDisplayOffset; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationDisplayOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperationDisplay 
        private string _modesOfOperationDisplaySubOffset;
        public string ModesOfOperationDisplaySubOffset
        {
            get { return _modesOfOperationDisplaySubOffset; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationDisplaySubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ModesOfOperationDisplay 
        private string _modesOfOperationDisplayBitLength;
        public string ModesOfOperationDisplayBitLength
        {
            get { return _modesOfOperationDisplayBitLength; }
            set { OnNotifyPropertyChanging(value); _modesOfOperationDisplayBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeStatus
        private bool _touchProbeStatusPresent;
        /// <summary>
        /// Flag for the TouchProbeStatus group.
        /// </summary>
        public bool TouchProbeStatusPresent
        {
            get { return _touchProbeStatusPresent; }
            set { OnNotifyPropertyChanging(value); _touchProbeStatusPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeStatus 
        private string _touchProbeStatusOffset;
        public string TouchProbeStatusOffset
        {
            get { return _touchProbeStatusOffset; }
            set { OnNotifyPropertyChanging(value); _touchProbeStatusOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeStatus 
        private string _touchProbeStatusSubOffset;
        public string TouchProbeStatusSubOffset
        {
            get { return _touchProbeStatusSubOffset; }
            set { OnNotifyPropertyChanging(value); _touchProbeStatusSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for TouchProbeStatus 
        private string _touchProbeStatusBitLength;
        public string TouchProbeStatusBitLength
        {
            get { return _touchProbeStatusBitLength; }
            set { OnNotifyPropertyChanging(value); _touchProbeStatusBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for AdditionalPositionActualValue
        private bool _additionalPositionActualValuePresent;
        /// <summary>
        /// Flag for the AdditionalPositionActualValue group; Initialize resets it earlier than its
        /// place in the declarations.
        /// </summary>
        public bool AdditionalPositionActualValuePresent
        {
            get { return _additionalPositionActualValuePresent; }
            set { OnNotifyPropertyChanging(value); _additionalPositionActualValuePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for AdditionalPositionActualValue 
        private string _additionalPositionActualValueOffset;
        public string AdditionalPositionActualValueOffset
        {
            get { return _additionalPositionActualValueOffset; }
            set { OnNotifyPropertyChanging(value); _additionalPositionActualValueOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for AdditionalPositionActualValue 
        private string _additionalPositionActualValueSubOffset;
        public string AdditionalPositionActualValueSubOffset
        {
            get { return _additionalPositionActualValueSubOffset; }
            set { OnNotifyPropertyChanging(value); _additionalPositionActualValueSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for AdditionalPositionActualValue 
        private string _additionalPositionActualValueBitLength;
        public string AdditionalPositionActualValueBitLength
        {
            get { return _additionalPositionActualValueBitLength; }
            set { OnNotifyPropertyChanging(value); _additionalPositionActualValueBitLength = value; OnNotifyPropertyChanged(); }
        }
        
        //Use for FollowingError
        private bool _followingErrorPresent;
        /// <summary>
        /// Flag for the FollowingError group.
        /// </summary>
        public bool FollowingErrorPresent
        {
            get { return _followingErrorPresent; }
            set { OnNotifyPropertyChanging(value); _followingErrorPresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for FollowingError 
        private string _followingErrorOffset;
        public string FollowingErrorOffset
        {
            get { return _followingErrorOffset; }
            set { OnNotifyPropertyChanging(value); _followingErrorOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for FollowingError 
        private string _followingErrorSubOffset;
        public string FollowingErrorSubOffset
        {
            get { return _followingErrorSubOffset; }
            set { OnNotifyPropertyChanging(value); _followingErrorSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for FollowingError 
        private string _followingErrorBitLength;
        public string FollowingErrorBitLength
        {
            get { return _followingErrorBitLength; }
            set { OnNotifyPropertyChanging(value); _followingErrorBitLength = value; OnNotifyPropertyChanged(); }
        }
                
        //Use for ProbePositive
        private bool _probePositivePresent;
        /// <summary>
        /// Flag for the ProbePositive group; ProbeNegative follows with the same shape.
        /// </summary>
        public bool ProbePositivePresent
        {
            get { return _probePositivePresent; }
            set { OnNotifyPropertyChanging(value); _probePositivePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbePositive 
        private string _probePositiveOffset;
        public string ProbePositiveOffset
        {
            get { return _probePositiveOffset; }
            set { OnNotifyPropertyChanging(value); _probePositiveOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbePositive 
        private string _probePositiveSubOffset;
        public string ProbePositiveSubOffset
        {
            get { return _probePositiveSubOffset; }
            set { OnNotifyPropertyChanging(value); _probePositiveSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbePositive 
        private string _probePositiveBitLength;
        public string ProbePositiveBitLength
        {
            get { return _probePositiveBitLength; }
            set { OnNotifyPropertyChanging(value); _probePositiveBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbeNegative
        private bool _probeNegativePresent;
        /// <summary>
        /// Flag for the ProbeNegative group.
        /// </summary>
        public bool ProbeNegativePresent
        {
            get { return _probeNegativePresent; }
            set { OnNotifyPropertyChanging(value); _probeNegativePresent = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbeNegative 
        private string _probeNegativeOffset;
        public string ProbeNegativeOffset
        {
            get { return _probeNegativeOffset; }
            set { OnNotifyPropertyChanging(value); _probeNegativeOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbeNegative 
        private string _probeNegativeSubOffset;
        public string ProbeNegativeSubOffset
        {
            get { return _probeNegativeSubOffset; }
            set { OnNotifyPropertyChanging(value); _probeNegativeSubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for ProbeNegative 
        private string _probeNegativeBitLength;
        public string ProbeNegativeBitLength
        {
            get { return _probeNegativeBitLength; }
            set { OnNotifyPropertyChanging(value); _probeNegativeBitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput1
        private bool _customInput1Present;
        /// <summary>
        /// Flag for the CustomInput1 group.
        /// </summary>
        public bool CustomInput1Present
        {
            get { return _customInput1Present; }
            set { OnNotifyPropertyChanging(value); _customInput1Present = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput1 
        private string _customInput1Offset;
        public string CustomInput1Offset
        {
            get { return _customInput1Offset; }
            set { OnNotifyPropertyChanging(value); _customInput1Offset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput1 
        private string _customInput1SubOffset;
        public string CustomInput1SubOffset
        {
            get { return _customInput1SubOffset; }
            set { OnNotifyPropertyChanging(value); _customInput1SubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput1 
        private string _customInput1BitLength;
        public string CustomInput1BitLength
        {
            get { return _customInput1BitLength; }
            set { OnNotifyPropertyChanging(value); _customInput1BitLength = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput2
        private bool _customInput2Present;
        /// <summary>
        /// Flag for the CustomInput2 group, the last of the 29.
        /// </summary>
        public bool CustomInput2Present
        {
            get { return _customInput2Present; }
            set { OnNotifyPropertyChanging(value); _customInput2Present = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput2 
        private string _customInput2Offset;
        public string CustomInput2Offset
        {
            get { return _customInput2Offset; }
            set { OnNotifyPropertyChanging(value); _customInput2Offset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput2 
        private string _customInput2SubOffset;
        public string CustomInput2SubOffset
        {
            get { return _customInput2SubOffset; }
            set { OnNotifyPropertyChanging(value); _customInput2SubOffset = value; OnNotifyPropertyChanged(); }
        }

        //Use for CustomInput2 
        private string _customInput2BitLength;
        public string CustomInput2BitLength
        {
            get { return _customInput2BitLength; }
            set { OnNotifyPropertyChanging(value); _customInput2BitLength = value; OnNotifyPropertyChanged(); }
        }
        /// <summary>
        /// Resets all 29 groups: 116 assignments through the public setters, so each raises
        /// PropertyChanging and PropertyChanged for the bindings and pushes one undo element.
        /// IsDrive, InputLength and OutputLength are left as they are.
        /// </summary>
        public void Initialize()
        {
            // Going through the properties instead of the fields is what makes bound controls
            // refresh; writing the fields directly would raise no change events.
            ControlWordPresent = false;
            ControlWordOffset = "";
            ControlWordSubOffset = "";
            ControlWordBitLength = "";
            TargetPositionPresent = false;
            TargetPositionOffset = "";
            TargetPositionSubOffset = "";
            TargetPositionBitLength = "";
            TargetVelocityPresent = false;
            TargetVelocityOffset = "";
            TargetVelocitySubOffset = "";
            TargetVelocityBitLength = "";
            TargetTorquePresent = false;
            TargetTorqueOffset = "";
            TargetTorqueSubOffset = "";
            TargetTorqueBitLength = "";
            DigitalOutputsPresent = false;
            DigitalOutputsOffset = "";
            DigitalOutputsSubOffset = "";
            DigitalOutputsBitLength = "";
            TorqueOffsetPresent = false;
            TorqueOffsetOffset = "";
            TorqueOffsetSubOffset = "";
            TorqueOffsetBitLength = "";
            ModesOfOperationPresent = false;
            ModesOfOperationOffset = "";
            ModesOfOperationSubOffset = "";
            ModesOfOperationBitLength = "";
            MaxTorquePresent = false;
            MaxTorqueOffset = "";
            MaxTorqueSubOffset = "";
            MaxTorqueBitLength = "";
            MaxCurrentPresent = false;
            MaxCurrentOffset = "";
            MaxCurrentSubOffset = "";
            MaxCurrentBitLength = "";
            ProfileVelocityPresent = false;
            ProfileVelocityOffset = "";
            ProfileVelocitySubOffset = "";
            ProfileVelocityBitLength = "";
            ProfileAccelerationPresent = false;
            ProfileAccelerationOffset = "";
            ProfileAccelerationSubOffset = "";
            ProfileAccelerationBitLength = "";
            ProfileDecelerationPresent = false;
            ProfileDecelerationOffset = "";
            ProfileDecelerationSubOffset = "";
            ProfileDecelerationBitLength = "";
            CustomOutput1Present = false;
            CustomOutput1Offset = "";
            CustomOutput1SubOffset = "";
            CustomOutput1BitLength = "";
            CustomOutput2Present = false;
            CustomOutput2Offset = "";
            CustomOutput2SubOffset = "";
            CustomOutput2BitLength = "";
            TouchProbeControlPresent = false;
            TouchProbeControlOffset = "";
            TouchProbeControlSubOffset = "";
            TouchProbeControlBitLength = "";
            // From here the groups declared after TouchProbeControl are reset.
            StatusWordPresent = false;
            StatusWordOffset = "";
            StatusWordSubOffset = "";
            StatusWordBitLength = "";
            PositionActualValuePresent = false;
            PositionActualValueOffset = "";
            PositionActualValueSubOffset = "";
            PositionActualValueBitLength = "";
            VelocityActualValuePresent = false;
            VelocityActualValueOffset = "";
            VelocityActualValueSubOffset = "";
            VelocityActualValueBitLength = "";
            TorqueActualValuePresent = false;
            TorqueActualValueOffset = "";
            TorqueActualValueSubOffset = "";
            TorqueActualValueBitLength = "";
            CurrentActualValuePresent = false;
            CurrentActualValueOffset = "";
            CurrentActualValueSubOffset = "";
            CurrentActualValueBitLength = "";
            // AdditionalPositionActualValue is reset before DigitalInputs, TouchProbeStatus and
            // ModesOfOperationDisplay, which differs from declaration order; because history is
            // cleared below, the order only changes the sequence of events raised.
            AdditionalPositionActualValuePresent = false;
            AdditionalPositionActualValueOffset = "";
            AdditionalPositionActualValueSubOffset = "";
            AdditionalPositionActualValueBitLength = "";
            DigitalInputsPresent = false;
            DigitalInputsOffset = "";
            DigitalInputsSubOffset = "";
            DigitalInputsBitLength = "";
            TouchProbeStatusPresent = false;
            TouchProbeStatusOffset = "";
            TouchProbeStatusSubOffset = "";
            TouchProbeStatusBitLength = "";
            ModesOfOperationDisplayPresent = false;
            ModesOfOperationDisplayOffset = "";
            ModesOfOperationDisplaySubOffset = "";
            ModesOfOperationDisplayBitLength = "";
            FollowingErrorPresent = false;
            FollowingErrorOffset = "";
            FollowingErrorSubOffset = "";
            FollowingErrorBitLength = "";
            ProbePositivePresent = false;
            ProbePositiveOffset = "";
            ProbePositiveSubOffset = "";
            ProbePositiveBitLength = "";
            ProbeNegativePresent = false;
            ProbeNegativeOffset = "";
            ProbeNegativeSubOffset = "";
            ProbeNegativeBitLength = "";
            CustomInput1Present = false;
            CustomInput1Offset = "";
            CustomInput1SubOffset = "";
            CustomInput1BitLength = "";
            CustomInput2Present = false;
            CustomInput2Offset = "";
            CustomInput2SubOffset = "";
            CustomInput2BitLength = "";

            // Null until Loaded has fired or when the host is not a MainWindow; in that case
            // neither this line nor the setters above touch Dirty.
            if (container != null)
            {
                container.Dirty = true;
            }

            // Must come after the assignments: each of the 116 setter calls pushed an UndoElement,
            // and clearing here drops those along with any earlier history, so the reset itself
            // cannot be undone.
            UndoRedo.UndoClear();
            // Redo history is cleared too, so nothing from before the reset can be replayed on top
            // of the blank state.
            UndoRedo.RedoClear();
        }
        /// <summary>
        /// Raised after a value is stored; WPF bindings listen here to refresh the displayed
        /// values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called at the end of every setter. propertyName comes from CallerMemberName, so it is
        /// the calling property's name unless a caller passes one explicitly.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // Null when nothing has subscribed, for example before bindings attach; the check
            // skips raising in that case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            // Every change after load marks the window dirty, including changes to IsDrive, which
            // has no undo entry.
            if (container != null)
            {
                container.Dirty = true;
            }
        }

        /// <summary>
        /// Raised before a value is stored, from all setters except IsDrive.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// newValue is the first positional parameter so setters can pass value and still let
        /// CallerMemberName supply the name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanging(object newValue = null, [CallerMemberName] String propertyName = null)
        {
            // The event args carry only the property name; listeners that read the property now
            // still see the old value.
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
            // Runs whether or not anyone listens to PropertyChanging, and for every call, so even
            // an assignment that leaves the value unchanged adds one element.
            UndoRedo.UndoPush(new UndoElement(this, propertyName, newValue));
            // Setters hit Dirty twice per change, here and in OnNotifyPropertyChanged; both are
            // skipped while container is null.
            if (container != null)
            {
                container.Dirty = true;
            }
        }

        /// <summary>
        /// Handler for the control's Loaded event; until it runs, nothing in this class can reach
        /// the host window.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns the window hosting this control; the as-cast yields null when that
            // window is not a MainWindow or when none is found, and Dirty updates stay off.
            container = Window.GetWindow(this) as MainWindow;
        }
    }
}
