/*
 * Backs an axis test panel. It keeps text inputs for distance, velocity, acceleration,
 * deceleration and jerk, parses them into nullable doubles, and combines them with the axis state
 * to decide which motion buttons are enabled. Each motion command first calls SwitchMode, which
 * may ask to change the control mode and then powers the axis. Only after that does the command
 * record its Action in CurrentAction and issue the move on the axis model. CurrentAction,
 * BackAndForthLooping and AxisState are the shared state: their setters re-raise the Enabled and
 * HitTestVisible properties, and a self-subscribed handler unchecks every move button when
 * CurrentAction returns to None. While the panel is visible, the home and limit switch inputs are
 * polled every 100 ms.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.TuningCore;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.Base;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using MvvmValidation;
using KsLanguage;
using Ookii.Dialogs.Wpf;
using log4net;

namespace KsTuning
{
    /// <summary>
    /// Derives from ValidatableViewModel, whose Validator holds the per-input rules added in the
    /// constructor; the OnVisible, OnHidden and RevertInvalidInput_and_SetToModel overrides at the
    /// end hook into that base class.
    /// </summary>
    public class AxisTestingVM : ValidatableViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read only by UpdateMotionParameters to fetch default motion values; it stays null when
        /// the constructor returns early for an offline axis.
        /// </summary>
        readonly IAxisConfig _axisConfig;
        /// <summary>
        /// True only when the constructor received an offline axis; OnVisible then skips switch
        /// polling.
        /// </summary>
        private bool IsOffline { get; }


        public IAxisVM AxisVM { get; }

        public IAxisModel Axis { get; }

        public HomingVM HomingVM { get; }

        public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }

        public IAxisUiControlModeManager AxisUiControlModeManager { get; }

        public AxisStatusVM AxisStatusVM { get; }

        private bool _isHomeSwitchOn;
        /// <summary>
        /// Written only by the polling loop from Axis.HomeAbsSwitch. The equality check suppresses
        /// a notification every 100 ms when nothing changed, and HomeSwitchOnText is raised by name
        /// because it has no backing field of its own.
        /// </summary>
        public bool IsHomeSwitchOn
        {
            get { return _isHomeSwitchOn; }
            set
            {
                if (_isHomeSwitchOn == value)
                {
                    return;
                }

                _isHomeSwitchOn = value;

                RaisePropertyChanged(nameof(HomeSwitchOnText));
                RaisePropertyChanged(nameof(IsHomeSwitchOn));
            }
        }

        private bool _isMaxLimitOn;
        /// <summary>
        /// Mirrors Axis.LimitSwitchPositive through the same polling loop; MaxLimitOnText is
        /// derived from it and raised with it.
        /// </summary>
        public bool IsMaxLimitOn
        {
            get { return _isMaxLimitOn; }
            set
            {
                if (_isMaxLimitOn == value)
                {
                    return;
                }

                _isMaxLimitOn = value;

                RaisePropertyChanged(nameof(MaxLimitOnText));
                RaisePropertyChanged(nameof(IsMaxLimitOn));
            }
        }

        private bool _isMinLimitOn;
        /// <summary>
        /// Mirrors Axis.LimitSwitchNegative the same way, with MinLimitOnText raised alongside.
        /// </summary>
        public bool IsMinLimitOn
        {
            get { return _isMinLimitOn; }
            set
            {
                if (_isMinLimitOn == value)
                {
                    return;
                }

                _isMinLimitOn = value;

                RaisePropertyChanged(nameof(MinLimitOnText));
                RaisePropertyChanged(nameof(IsMinLimitOn));
            }
        }

        /// <summary>
        /// Localized ON/OFF strings for display; none of these has a backing field, so the setter
        /// of each underlying bool raises them by name.
        /// </summary>
        public string HomeSwitchOnText
        {
            get { return IsHomeSwitchOn ? LAN.ON : LAN.OFF; }
        }

        public string MaxLimitOnText
        {
            get { return IsMaxLimitOn ? LAN.ON : LAN.OFF; }
        }

        public string MinLimitOnText
        {
            get { return IsMinLimitOn ? LAN.ON : LAN.OFF; }
        }

        /// <summary>
        /// Reads the private IsAlarming, which the axis PropertyChanged handler keeps in step with
        /// Axis.IsAlarming.
        /// </summary>
        public string ErrorInputOnText
        {
            get { return IsAlarming ? LAN.ON : LAN.OFF; }
        }

        public string WarningInputOnText
        {
            get { return Warning ? LAN.ON : LAN.OFF; }
        }

        string _distanceInput;
        /// <summary>
        /// Holds the raw text so unparsable input can still be shown and flagged. Every property
        /// that reads DistanceInputVal is re-raised here, then the rule registered for
        /// DistanceInput in the constructor is run.
        /// </summary>
        public string DistanceInput
        {
            get { return _distanceInput; }
            set
            {
                if (string.Equals(_distanceInput, value))
                {
                    return;
                }
                _distanceInput = value;
                RaisePropertyChanged(nameof(DistanceInputVal));
                RaisePropertyChanged(nameof(IsMoveParamterInputValid));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(DistanceInput));
                Validator.ValidateCaller(nameof(DistanceInput));
            }
        }
        /// <summary>
        /// A null result means the text did not parse; it makes IsMoveParamterInputValid false,
        /// which disables absolute, relative and back-and-forth moves but not jog or home.
        /// </summary>
        public double? DistanceInputVal
        {
            get { return DistanceInput.ToDouble(); }
        }

        string _velocityInput;
        /// <summary>
        /// Same pattern as DistanceInput, but velocity also feeds IsBasicMotionParameterInputValid,
        /// so the jog buttons are re-raised as well.
        /// </summary>
        public string VelocityInput
        {
            get { return _velocityInput; }
            set
            {
                if (string.Equals(_velocityInput, value))
                {
                    return;
                }

                _velocityInput = value;
                RaisePropertyChanged(nameof(VelocityInputVal));
                RaisePropertyChanged(nameof(IsBasicMotionParameterInputValid));
                RaisePropertyChanged(nameof(IsMoveParamterInputValid));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(VelocityInput));
                Validator.ValidateCaller(nameof(VelocityInput));
            }
        }
        public double? VelocityInputVal
        {
            get { return VelocityInput.ToDouble(); }
        }

        string _accelerationInput;
        public string AccelerationInput
        {
            get { return _accelerationInput; }
            set
            {
                if (string.Equals(_accelerationInput, value))
                {
                    return;
                }

                _accelerationInput = value;
                RaisePropertyChanged(nameof(AccelerationInputVal));
                RaisePropertyChanged(nameof(IsBasicMotionParameterInputValid));
                RaisePropertyChanged(nameof(IsMoveParamterInputValid));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(AccelerationInput));
                Validator.ValidateCaller(nameof(AccelerationInput));
            }
        }
        public double? AccelerationInputVal
        {
            get { return AccelerationInput.ToDouble(); }
        }

        string _deceleration;
        /// <summary>
        /// Deceleration is also what StopAction passes to Axis.Halt; if this text does not parse,
        /// DecelerationInputVal.Value throws InvalidOperationException inside StopAction's executor
        /// delegate, since the stop button does not depend on input validity.
        /// </summary>
        public string DecelerationInput
        {
            get { return _deceleration; }
            set
            {
                if (string.Equals(_deceleration, value))
                {
                    return;
                }

                _deceleration = value;
                RaisePropertyChanged(nameof(DecelerationInputVal));
                RaisePropertyChanged(nameof(IsBasicMotionParameterInputValid));
                RaisePropertyChanged(nameof(IsMoveParamterInputValid));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(DecelerationInput));
                Validator.ValidateCaller(nameof(DecelerationInput));
            }
        }
        public double? DecelerationInputVal
        {
            get { return DecelerationInput.ToDouble(); }
        }

        string _jerkInput;
        /// <summary>
        /// Jerk goes to every move, to homing and to Halt, so it is re-raised against the same set
        /// of buttons as deceleration.
        /// </summary>
        public string JerkInput
        {
            get { return _jerkInput; }
            set
            {
                if (string.Equals(_jerkInput, value))
                {
                    return;
                }

                _jerkInput = value;
                RaisePropertyChanged(nameof(JerkInputVal));
                RaisePropertyChanged(nameof(IsBasicMotionParameterInputValid));
                RaisePropertyChanged(nameof(IsMoveParamterInputValid));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(JerkInput));
                Validator.ValidateCaller(nameof(JerkInput));
            }
        }
        public double? JerkInputVal
        {
            get { return JerkInput.ToDouble(); }
        }

        /// <summary>
        /// Checks only that all four dynamics values parse; the validator's rules do not feed into
        /// it, so a value that parses but fails its rule still enables the buttons. Jog needs only
        /// these four, so jogging stays available while the distance text is invalid.
        /// </summary>
        bool IsBasicMotionParameterInputValid
        {
            get
            {
                return VelocityInputVal.HasValue &&
                       AccelerationInputVal.HasValue &&
                       DecelerationInputVal.HasValue &&
                       JerkInputVal.HasValue;
            }
        }

        /// <summary>
        /// Adds the parsed distance to the four dynamics values; used by absolute, relative and
        /// back-and-forth moves.
        /// </summary>
        bool IsMoveParamterInputValid
        {
            get
            {
                return DistanceInputVal.HasValue &&
                       IsBasicMotionParameterInputValid;
            }
        }

        private bool _isHomingParameterInputValid;
        /// <summary>
        /// Cached copy of !HomingVM.HasErrors, refreshed by the HomingVM handler in the
        /// constructor; it gates only IsHomeEnabled.
        /// </summary>
        private bool IsHomingParameterInputValid
        {
            get { return _isHomingParameterInputValid; }
            set
            {
                if (_isHomingParameterInputValid == value)
                {
                    return;
                }

                _isHomingParameterInputValid = value;
                RaisePropertyChanged(nameof(IsHomeEnabled));
                RaisePropertyChanged(nameof(IsHomingParameterInputValid));
            }
        }

        bool _isAlarming;
        /// <summary>
        /// Mirror of Axis.IsAlarming set from the axis handler; ErrorInputOnText follows it.
        /// </summary>
        bool IsAlarming
        {
            get { return _isAlarming; }
            set
            {
                if (_isAlarming == value)
                {
                    return;
                }

                _isAlarming = value;

                RaisePropertyChanged(nameof(ErrorInputOnText));
                RaisePropertyChanged(nameof(IsAlarming));
            }
        }

        AxisState _axisState;
        /// <summary>
        /// Local copy of Axis.State, set from the axis handler. Every enabling rule tests
        /// standstill through it, so its setter re-raises them all, plus IsInNonActionState for the
        /// handler's reset check.
        /// </summary>
        AxisState AxisState
        {
            get { return _axisState; }
            set
            {
                if (_axisState == value)
                    return;

                _axisState = value;
                RaisePropertyChanged(nameof(IsStandStill));
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsHomeEnabled));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsInNonActionState));
                RaisePropertyChanged(nameof(AxisState));
            }
        }

        bool _warning;
        /// <summary>
        /// Mirror of Axis.Warning set from the axis handler; WarningInputOnText follows it.
        /// </summary>
        bool Warning
        {
            get { return _warning; }
            set
            {
                if (_warning == value)
                {
                    return;
                }

                _warning = value;

                RaisePropertyChanged(nameof(WarningInputOnText));
                RaisePropertyChanged(nameof(Warning));
            }
        }

        /// <summary>
        /// Most move buttons are enabled only while this is true or while their own action is the
        /// current one.
        /// </summary>
        bool IsStandStill
        {
            get { return AxisState == AxisState.axisStandStill; }
        }

        /// <summary>
        /// The four states treated as idle. When Axis.State enters one of them outside a
        /// back-and-forth loop, the axis handler resets CurrentAction to None.
        /// </summary>
        bool IsInNonActionState
        {
            get
            {
                return AxisState == AxisState.axisDisabled || AxisState == AxisState.axisMotionError
                    || AxisState == AxisState.axisStandStill || AxisState == AxisState.axisLocked;
            }
        }

        /// <summary>
        /// The command this view model last started. None means idle; Halt marks StopAction in
        /// progress, and Jog returns at once while it is set.
        /// </summary>
        private enum Action
        {
            None,
            Halt,
            JogBackward,
            JogForward,
            Home,
            AbsolutePosition,
            BackwardRelativePosition,
            ForwardRelativePosition,
            BackAndForth,
        }

        /// <summary>
        /// The three modes handed to the control mode switcher, one for each simple control mode;
        /// SwitchMode and IsInDesiredControlMode pass the same set.
        /// </summary>
        const McControlMode MODE_FOR_POS_TESTING = McControlMode.modeMasterIntPos;
        const McControlMode MODE_FOR_VEL_TESTING = McControlMode.modeMasterIntVel;
        const McControlMode MODE_FOR_TOR_TESTING = McControlMode.modeMasterIntTor;

        readonly IWindow _mainWindow;
        readonly IControlModeSwitcher _controlModeSwitcher;

        /// <summary>
        /// Starts at None, so every move button begins unchecked and hit-testable.
        /// </summary>
        private Action _currentAction = Action.None;

        /// <summary>
        /// The setter re-raises each button's Enabled and HitTestVisible state. CurrentAction
        /// itself is raised last, so the constructor's handler that unchecks the move buttons on
        /// None sees the new value.
        /// </summary>
        private Action CurrentAction
        {
            get { return _currentAction; }
            set
            {
                if (_currentAction == value)
                {
                    return;
                }

                _currentAction = value;

                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsAbsoluteMoveHitTestVisible));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveHitTestVisible));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveHitTestVisible));
                RaisePropertyChanged(nameof(IsHomeEnabled));
                RaisePropertyChanged(nameof(IsHomeHitTestVisible));
                RaisePropertyChanged(nameof(IsBackForthEnabled));
                RaisePropertyChanged(nameof(IsBackForthHitTestVisible));
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }

        /// <summary>
        /// Calls ControlModeSwitcher.IsInDesiredControlMode rather than the injected
        /// _controlModeSwitcher, with the same three modes and selected simple mode that SwitchMode
        /// passes.
        /// </summary>
        public bool IsInDesiredControlMode
        {
            get
            {
                return ControlModeSwitcher.IsInDesiredControlMode(
                    MODE_FOR_POS_TESTING,
                    MODE_FOR_VEL_TESTING,
                    MODE_FOR_TOR_TESTING,
                    AxisUiControlModeManager.SelectedSimpleControlModeVal,
                    Axis);
            }
        }

        /// <summary>
        /// Every motion command runs through this first. It returns false when the user declines
        /// the mode change or the switch fails, and each move's caller must then leave CurrentAction
        /// untouched and uncheck its own button. Powering happens only after the mode is settled.
        /// </summary>
        public async Task<bool> SwitchMode()
        {
            // The executor's result becomes SwitchMode's result.
            return await MotionExecutor.ExecuteAndShowException(async () =>
            {
                if (!await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(
                        MODE_FOR_POS_TESTING,
                        MODE_FOR_VEL_TESTING,
                        MODE_FOR_TOR_TESTING,
                        AxisUiControlModeManager.SelectedSimpleControlModeVal,
                        Axis))
                {
                    // Returning before PowerAsyncWithHitTestDisabled leaves axis power untouched
                    // when the switch is not made.
                    return false;
                }

                await Axis.PowerAsyncWithHitTestDisabled(true, true, true, _mainWindow);
                return true;
            });
        }

        /// <summary>
        /// Jog refuses only while a halt is in progress; a repeat press of the same jog is not
        /// filtered as the other moves do. Jog has no checked-button property, so nothing is
        /// unchecked when SwitchMode fails.
        /// </summary>
        internal async Task Jog(bool forward)
        {
            if (CurrentAction == Action.Halt)
                return;

            if (!await SwitchMode())
            {
                return;
            }

            // Set only after SwitchMode succeeds, so a declined mode change leaves the previous
            // action in place. Jog never sets CurrentAction back to None itself; that happens
            // through StopAction or when the axis handler sees an idle state.
            CurrentAction = forward ? Action.JogForward : Action.JogBackward;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // Velocity is passed unsigned, and direction comes only from the forward flag. The
                // four .Value reads are guarded at the button by IsJogForwardEnabled and
                // IsJogBackwardEnabled, which require all four to parse.
                await Axis.Jog(VelocityInputVal.Value,
                                AccelerationInputVal.Value,
                                DecelerationInputVal.Value,
                                JerkInputVal.Value,
                                forward ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection).WaitAsync();
                return true;
            });
        }

        internal async Task AbsoluteMove()
        {
            // A second press while the absolute move runs returns at once; the button is also not
            // hit-testable then.
            if (CurrentAction == Action.AbsolutePosition)
                return;

            if (!await SwitchMode())
            {
                // Unchecked here by hand because CurrentAction did not change, so the handler that
                // unchecks on None is not triggered.
                IsAbsMoveBtnChecked = false;
                return;
            }

            CurrentAction = Action.AbsolutePosition;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // DistanceInputVal is used as the target position, not an offset; with mcAborting
                // the new command replaces any motion still running.
                await Axis.MoveAbsolute(DistanceInputVal.Value,
                                        VelocityInputVal.Value,
                                        AccelerationInputVal.Value,
                                        DecelerationInputVal.Value,
                                        JerkInputVal.Value,
                                        McDirection.mcShortestWay,
                                        McBufferMode.mcAborting).WaitAsync();
                return true;
            });

            // Returning to None makes the other move buttons depend on standstill again, and the
            // constructor's handler unchecks IsAbsMoveBtnChecked.
            CurrentAction = Action.None;
        }

        internal async Task BackwardRelativeMove()
        {
            if (CurrentAction == Action.BackwardRelativePosition)
                return;

            if (!await SwitchMode())
            {
                IsBackwardRelativeBtnChecked = false;
                return;
            }

            CurrentAction = Action.BackwardRelativePosition;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // The sign of the entered distance is ignored: both 5 and -5 result in a move of
                // -5.
                await Axis.MoveRelative(-Math.Abs(DistanceInputVal.Value),
                                        VelocityInputVal.Value,
                                        AccelerationInputVal.Value,
                                        DecelerationInputVal.Value,
                                        JerkInputVal.Value,
                                        McBufferMode.mcAborting).WaitAsync();
                return true;
            });

            CurrentAction = Action.None;
        }

        internal async Task ForwardRelativeMove()
        {
            if (CurrentAction == Action.ForwardRelativePosition)
                return;

            if (!await SwitchMode())
            {
                IsForwardRelativeBtnChecked = false;
                return;
            }

            CurrentAction = Action.ForwardRelativePosition;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // Likewise 5 and -5 both result in a move of +5.
                await Axis.MoveRelative(Math.Abs(DistanceInputVal.Value),
                                        VelocityInputVal.Value,
                                        AccelerationInputVal.Value,
                                        DecelerationInputVal.Value,
                                        JerkInputVal.Value,
                                        McBufferMode.mcAborting).WaitAsync();
                return true;
            });

            CurrentAction = Action.None;
        }

        internal async Task Home()
        {
            // Repeat presses while homing are ignored, and the home button is not hit-testable
            // then.
            if (CurrentAction == Action.Home)
                return;

            if (!await SwitchMode())
            {
                IsHomeBtnChecked = false;
                return;
            }

            CurrentAction = Action.Home;

            // The latch check runs after SwitchMode and after CurrentAction is set, so the axis
            // may already be switched and powered when the message appears; setting None
            // afterwards unchecks the home button through the constructor's handler.
            if (this.HomingVM.SelectedHomingModeVal == McHomingMode.homingLatch)
            {
                KMessageBox.Show(Locator.MainWindow, LAN.HOMING_LATCH_IS_NOT_SUPPORTED);
                CurrentAction = Action.None;
                return;
            }

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // The first argument, 0, is passed as the home position. Velocity, acceleration,
                // deceleration and jerk come from this view model, while end velocity, direction
                // and mode come from HomingVM.
                await Axis.Home(0,
                                VelocityInputVal.Value,
                                this.HomingVM.EndVelocityInputVal.Value,
                                AccelerationInputVal.Value,
                                DecelerationInputVal.Value,
                                JerkInputVal.Value,
                                this.HomingVM.SelectedHomingDirectionVal,
                                this.HomingVM.SelectedHomingModeVal).WaitAsync();
                return true;
            });

            CurrentAction = Action.None;
        }

        internal async Task BackForthMove()
        {
            // Repeat presses during the loop are ignored; IsBackForthHitTestVisible also blocks
            // clicks while it runs.
            if (CurrentAction == Action.BackAndForth)
                return;

            if (!await SwitchMode())
            {
                IsBackForthMoveBtnChecked = false;
                return;
            }

            CurrentAction = Action.BackAndForth;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                // Set inside the delegate, so it is true only while the loop runs. While it is
                // true, every other move is disabled and the axis handler skips its reset to None
                // between legs.
                BackAndForthLooping = true;
                bool aborted = false;
                // Unlike the relative buttons, this loop keeps the sign. With distance 10 from
                // position 0, each pass goes to 10 and back to 0; with -10, it goes to -10 first.
                while (!aborted && BackAndForthLooping)
                {
                    var forthMove = Axis.MoveRelative(DistanceInputVal.Value,
                                    VelocityInputVal.Value,
                                    AccelerationInputVal.Value,
                                    DecelerationInputVal.Value,
                                    JerkInputVal.Value,
                                    McBufferMode.mcAborting);

                    await forthMove.WaitAsync();

                    // A leg cut short by another mcAborting command, such as StopAction's halt,
                    // reports CommandAborted and ends the loop.
                    aborted = forthMove.CommandAborted;

                    // Checked between legs, so a stop during the forward leg does not start the
                    // return leg.
                    if (aborted || !BackAndForthLooping)
                    {
                        break;
                    }

                    // DistanceInputVal and the dynamics values are read afresh for every leg, so
                    // text changed while looping applies from the next leg on.
                    var backMove = Axis.MoveRelative(DistanceInputVal.Value * -1.0,
                                        VelocityInputVal.Value,
                                        AccelerationInputVal.Value,
                                        DecelerationInputVal.Value,
                                        JerkInputVal.Value,
                                        McBufferMode.mcAborting);

                    await backMove.WaitAsync();
                    aborted = backMove.CommandAborted;
                }

                return true;
            });

            // Cleared here as well as in StopAction, so a loop that ends because a leg was aborted
            // also re-enables the other moves.
            BackAndForthLooping = false;
            CurrentAction = Action.None;
        }

        bool _backAndForthLooping;
        /// <summary>
        /// The setter re-raises every Enabled property that reads this flag. IsBackForthEnabled
        /// does not read it, so it is not raised here.
        /// </summary>
        bool BackAndForthLooping
        {
            get { return _backAndForthLooping; }
            set
            {
                if (_backAndForthLooping == value)
                    return;
                _backAndForthLooping = value;
                RaisePropertyChanged(nameof(IsJogBackwardEnabled));
                RaisePropertyChanged(nameof(IsJogForwardEnabled));
                RaisePropertyChanged(nameof(IsAbsoluteMoveEnabled));
                RaisePropertyChanged(nameof(IsBackwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsForwardRelativeMoveEnabled));
                RaisePropertyChanged(nameof(IsHomeEnabled));
                RaisePropertyChanged(nameof(BackAndForthLooping));
            }
        }

        /// <summary>
        /// Stays enabled while its own jog runs, so the button remains usable after the axis leaves
        /// standstill.
        /// </summary>
        public bool IsJogBackwardEnabled
        {
            get
            {
                return IsBasicMotionParameterInputValid && !BackAndForthLooping &&
                    (IsStandStill || CurrentAction == Action.JogBackward);
            }
        }

        public bool IsJogForwardEnabled
        {
            get
            {
                return IsBasicMotionParameterInputValid && !BackAndForthLooping &&
                    (IsStandStill || CurrentAction == Action.JogForward);
            }
        }

        public bool IsAbsoluteMoveEnabled
        {
            get
            {
                return IsMoveParamterInputValid && !BackAndForthLooping &&
                       (IsStandStill || CurrentAction == Action.AbsolutePosition);
            }
        }

        /// <summary>
        /// Keeps the running move's button enabled but deaf to clicks, so it shows as active
        /// without being restarted; the other HitTestVisible properties work the same way for their
        /// actions.
        /// </summary>
        public bool IsAbsoluteMoveHitTestVisible
        {
            get { return CurrentAction != Action.AbsolutePosition; }
        }

        public bool IsBackwardRelativeMoveEnabled
        {
            get
            {
                return IsMoveParamterInputValid && !BackAndForthLooping &&
                       (IsStandStill || CurrentAction == Action.BackwardRelativePosition);
            }
        }

        public bool IsBackwardRelativeMoveHitTestVisible
        {
            get { return CurrentAction != Action.BackwardRelativePosition; }
        }

        public bool IsForwardRelativeMoveEnabled
        {
            get
            {
                return IsMoveParamterInputValid && !BackAndForthLooping &&
                   (IsStandStill || CurrentAction == Action.ForwardRelativePosition);
            }
        }

        public bool IsForwardRelativeMoveHitTestVisible
        {
            get { return CurrentAction != Action.ForwardRelativePosition; }
        }

        public bool IsHomeEnabled
        {
            get
            {
                return IsHomingParameterInputValid && !BackAndForthLooping &&
                    (IsStandStill || CurrentAction == Action.Home);
            }
        }

        public bool IsHomeHitTestVisible
        {
            get { return CurrentAction != Action.Home; }
        }

        /// <summary>
        /// Does not read BackAndForthLooping: during the loop CurrentAction is BackAndForth, so
        /// this stays true for the running loop.
        /// </summary>
        public bool IsBackForthEnabled
        {
            get
            {
                return IsMoveParamterInputValid &&
                    (IsStandStill || CurrentAction == Action.BackAndForth);
            }
        }

        public bool IsBackForthHitTestVisible
        {
            get { return CurrentAction != Action.BackAndForth; }
        }

        /// <summary>
        /// Uses a null-conditional because Axis is never set for an offline axis. It is refreshed
        /// from the PowerOn branch of the axis handler and depends neither on CurrentAction nor on
        /// input validity.
        /// </summary>
        public bool IsStopActionEnabled
        {
            get { return Axis?.PowerOn == true; }
        }

        RelayCommand _stopActionCommand;
        public RelayCommand StopActionCommand
        {
            get
            {
                // Created once on first read. RelayCommand takes a void delegate, so the async
                // lambda runs StopAction without the command waiting for the halt to finish.
                return _stopActionCommand ??
                    (_stopActionCommand = new RelayCommand(async () =>
                    {
                        await StopAction();
                    }));                
            }
        }

        /// <summary>
        /// Stop also goes through SwitchMode, but halts whatever it returns, so a declined or failed
        /// mode change still stops the axis and ends the loop.
        /// </summary>
        internal async Task StopAction()
        {
            // The result is discarded here, unlike in the move methods.
            await SwitchMode();

            // While Halt is set, a new Jog call returns immediately, and no button matches its
            // own-action condition, so each move button is enabled only by standstill and its
            // inputs.
            CurrentAction = Action.Halt;

            await MotionExecutor.ExecuteAndShowException(async () =>
            {
                await Axis.Halt(
                    DecelerationInputVal.Value,
                    JerkInputVal.Value,
                    McBufferMode.mcAborting).WaitAsync();
                return true;
            });

            // Clearing the flag lets a back-and-forth loop exit at its next check. The None that
            // follows unchecks every move button.
            BackAndForthLooping = false;
            CurrentAction = Action.None;
        }

        bool _isHomeBtnChecked;
        /// <summary>
        /// Bound to the move toggle buttons. Each move method clears its own flag when SwitchMode
        /// fails, and the constructor's handler clears all five when CurrentAction becomes None.
        /// </summary>
        public bool IsHomeBtnChecked
        {
            get { return _isHomeBtnChecked; }
            set
            {
                if (_isHomeBtnChecked == value)
                    return;
                _isHomeBtnChecked = value;
                RaisePropertyChanged(nameof(IsHomeBtnChecked));
            }
        }

        bool _isAbsMoveBtnChecked;
        public bool IsAbsMoveBtnChecked
        {
            get { return _isAbsMoveBtnChecked; }
            set
            {
                if (_isAbsMoveBtnChecked == value)
                    return;
                _isAbsMoveBtnChecked = value;
                RaisePropertyChanged(nameof(IsAbsMoveBtnChecked));
            }
        }

        bool _isBackwardRelativeBtnChecked;
        public bool IsBackwardRelativeBtnChecked
        {
            get { return _isBackwardRelativeBtnChecked; }
            set
            {
                if (_isBackwardRelativeBtnChecked == value)
                    return;
                _isBackwardRelativeBtnChecked = value;
                RaisePropertyChanged(nameof(IsBackwardRelativeBtnChecked));
            }
        }

        bool _isForwardRelativeBtnChecked;
        public bool IsForwardRelativeBtnChecked
        {
            get { return _isForwardRelativeBtnChecked; }
            set
            {
                if (_isForwardRelativeBtnChecked == value)
                    return;
                _isForwardRelativeBtnChecked = value;
                RaisePropertyChanged(nameof(IsForwardRelativeBtnChecked));
            }
        }

        bool _isBackForthMoveBtnChecked;
        public bool IsBackForthMoveBtnChecked
        {
            get { return _isBackForthMoveBtnChecked; }
            set
            {
                if (_isBackForthMoveBtnChecked == value)
                    return;
                _isBackForthMoveBtnChecked = value;
                RaisePropertyChanged(nameof(IsBackForthMoveBtnChecked));
            }
        }

        private bool _isControlModeNotSupportedMessageVisible;
        /// <summary>
        /// Shown while the selected simple control mode is reported unsupported; written only by
        /// updateControlModeSupportedMessage.
        /// </summary>
        public bool IsControlModeNotSupportedMessageVisible
        {
            get { return _isControlModeNotSupportedMessageVisible; }
            set
            {
                if (_isControlModeNotSupportedMessageVisible == value)
                    return;
                _isControlModeNotSupportedMessageVisible = value;
                RaisePropertyChanged(nameof(IsControlModeNotSupportedMessageVisible));
            }
        }

        private string _controlModeNotSupportedMessage;
        /// <summary>
        /// Only updateControlModeSupportedMessage writes this text, through the private setter.
        /// </summary>
        public string ControlModeNotSupportedMessage
        {
            get { return _controlModeNotSupportedMessage; }
            private set
            {
                if (string.Equals(_controlModeNotSupportedMessage, value))
                    return;
                _controlModeNotSupportedMessage = value;
                RaisePropertyChanged(nameof(ControlModeNotSupportedMessage));
            }
        }

        public AxisTestingVM(IAxisVM axisVM,
                             IAxisConfig axisConfig,
                             IAxisModel axis,
                             HomingVM homingVM,
                             IAxisUiControlModeManager axisUiControlModeManager,
                             IAxisDownloadUploadVM axisDownloadUploadVM,
                             IWindow mainWindow,
                             IControlModeSwitcher controlModeSwitcher,
                             AxisStatusVM axisStatusVM)
        {
            // For an offline axis, construction stops here. Only IsOffline is set; Axis, HomingVM
            // and the other properties stay null, no handlers or validation rules are registered,
            // and OnVisible skips polling.
            if (axis.IsOffline)
            {
                this.IsOffline = true;
                return;
            }

            this.AxisVM = axisVM;
            this._axisConfig = axisConfig;
            this.Axis = axis;
            this.HomingVM = homingVM;
            this.AxisDownloadUploadVM = axisDownloadUploadVM;
            this.AxisUiControlModeManager = axisUiControlModeManager;
            _mainWindow = mainWindow;
            _controlModeSwitcher = controlModeSwitcher;
            this.AxisStatusVM = axisStatusVM;

            // Loads defaults from _axisConfig through each input setter, and reloads them whenever
            // a RequestForUpdatingMotionParameters message arrives; the messenger registration
            // uses this instance as recipient.
            UpdateMotionParameters();
            Messenger.Default.Register<RequestForUpdatingMotionParameters>(
                            this,
                            msg => { UpdateMotionParameters(); });




            // Initial copies are taken before subscribing; the handler below keeps them current
            // afterwards.
            IsAlarming = Axis.IsAlarming;
            AxisState = Axis.State;
            Warning = Axis.Warning;

            // Each branch copies one axis property into its local mirror, whose setter raises the
            // derived UI properties. PowerOn has no mirror and only refreshes IsStopActionEnabled.
            Axis.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == nameof(Axis.State))
                    {
                        AxisState = Axis.State;

                        // 이전 동작이 완료된 후에는 IsHomeBtnChecked, IsAbsMoveBtnChecked, IsBackwardRelativeBtnChecked, IsForwardRelativeBtnChecked 등이 false로 돌아와야 한다.
                        // 축이 AxisState.axisStandStill 상태인 후에는 축 상태가 원래대로 돌아오지 않는다.
                        // 그래서, IsInNonActionState 가 true됐을 때 IsHomeBtnChecked, IsAbsMoveBtnChecked, IsBackwardRelativeBtnChecked, IsForwardRelativeBtnChecked를 false로 돌려준다.
                        if (IsInNonActionState && !BackAndForthLooping)
                        {
                            // The reset is skipped during a back-and-forth loop, because
                            // BackForthMove sets None itself once the loop ends.
                            CurrentAction = Action.None;
                        }
                        return;
                    }

                    if (e.PropertyName == nameof(Axis.Warning))
                    {
                        Warning = Axis.Warning;
                        return;
                    }

                    if (e.PropertyName == nameof(Axis.IsAlarming))
                    {
                        IsAlarming = Axis.IsAlarming;
                        return;
                    }

                    if (e.PropertyName == nameof(Axis.PowerOn))
                    {
                        RaisePropertyChanged(nameof(IsStopActionEnabled));
                    }
                };


            // Seeded once and then updated from HomingVM's HasErrors notifications, so home
            // enabling follows HomingVM's own validation.
            IsHomingParameterInputValid = !HomingVM.HasErrors;
            HomingVM.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == nameof(HomingVM.HasErrors))
                    {
                        IsHomingParameterInputValid = !HomingVM.HasErrors;
                    }
                };


            // Listens to this view model's own notifications. Whenever CurrentAction becomes None,
            // all five move buttons are unchecked, whether the cause was a finished move,
            // StopAction, the axis handler or a rejected latch homing.
            this.PropertyChanged +=
                (s, e) =>
                {
                    if(e.PropertyName == nameof(CurrentAction)
                        && CurrentAction == Action.None)
                    {
                        IsHomeBtnChecked = false;
                        IsAbsMoveBtnChecked = false;
                        IsBackwardRelativeBtnChecked = false;
                        IsForwardRelativeBtnChecked = false;
                        IsBackForthMoveBtnChecked = false;
                    }
                };

            // Runs once for the initial selection, then again whenever IsSelectedModeSupported
            // changes.
            updateControlModeSupportedMessage();

            this.AxisUiControlModeManager.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(AxisUiControlModeManager.IsSelectedModeSupported))
                {
                    updateControlModeSupportedMessage();
                }
            };

            // Distance has only a not-null rule, so a negative distance passes; the relative moves
            // discard its sign, while back-and-forth uses it. The other four inputs use
            // AssertEqualOrLarger0.
            Validator.AddRule(nameof(DistanceInput),
            () =>
            {
                return RuleResultHelper.AssertNotNull(DistanceInputVal);
            });

            Validator.AddRule(nameof(AccelerationInput),
            () =>
            {
                return RuleResultHelper.AssertEqualOrLarger0(AccelerationInputVal);
            });

            Validator.AddRule(nameof(DecelerationInput),
                       () =>
                       {
                           return RuleResultHelper.AssertEqualOrLarger0(DecelerationInputVal);
                       });

            Validator.AddRule(nameof(VelocityInput),
                    () =>
                    {
                        return RuleResultHelper.AssertEqualOrLarger0(VelocityInputVal);
                    });

            Validator.AddRule(nameof(JerkInput),
                    () =>
                    {
                        return RuleResultHelper.AssertEqualOrLarger0(JerkInputVal);
                    });

            // On project close, a running command is halted through StopAction; nothing is done
            // when idle or already halting.
            Messenger.Default.Register<ProjectClosingMessage>(this, async _ =>
            {
                if (this.CurrentAction != Action.None && this.CurrentAction != Action.Halt)
                {
                    await this.StopAction();
                }
            });
        }

        /// <summary>
        /// Hides the message for a supported mode; otherwise it shows the message and picks its
        /// text from the selected simple control mode.
        /// </summary>
        private void updateControlModeSupportedMessage()
        {
            if (AxisUiControlModeManager.IsSelectedModeSupported)
            {
                IsControlModeNotSupportedMessageVisible = false;

            }
            else
            {
                IsControlModeNotSupportedMessageVisible = true;
                switch (AxisUiControlModeManager.SelectedSimpleControlModeVal)
                {
                    case SimpleControlMode.Position:
                        ControlModeNotSupportedMessage = LAN.POS_MODE_NOT_SUPPORTED;
                        break;
                    case SimpleControlMode.Velocity:
                        ControlModeNotSupportedMessage = LAN.VEL_MODE_NOT_SUPPORTED;
                        break;
                    case SimpleControlMode.Torque:
                        ControlModeNotSupportedMessage = LAN.TOR_MODE_NOT_SUPPORTED;
                        break;
                    // Any other mode shows the message with whatever text it held before.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each assignment goes through the input setter, which raises the derived properties and
        /// runs that input's rule; a default whose text equals the current one causes no
        /// notification.
        /// </summary>
        private void UpdateMotionParameters()
        {
            AccelerationInput = DefaultMotionParameters.GetDefaultAcceleration(_axisConfig).ToPureDigits();
            DecelerationInput = DefaultMotionParameters.GetDefaultDeceleration(_axisConfig).ToPureDigits();
            JerkInput = DefaultMotionParameters.GetDefaultJerk(_axisConfig).ToPureDigits();
            VelocityInput = DefaultMotionParameters.GetDefaultVelocity(_axisConfig).ToPureDigits();
            DistanceInput = DefaultMotionParameters.GetDefaultDistance(_axisConfig).ToPureDigits();
        }

        private bool _enableAutoUpdate;

        /// <summary>
        /// Declared async void so OnVisible can start it without awaiting. It reads the three
        /// switch inputs, then yields for 100 ms, until OnHidden clears _enableAutoUpdate.
        /// </summary>
        private async void startAutoUpdatingSwitchValue()
        {
            _enableAutoUpdate = true;

            while (_enableAutoUpdate)
            {
                IsHomeSwitchOn = Axis.HomeAbsSwitch;
                IsMaxLimitOn = Axis.LimitSwitchPositive;
                IsMinLimitOn = Axis.LimitSwitchNegative;

                // A switch change therefore reaches the UI within about 100 ms. After OnHidden,
                // the loop ends at the next check once this delay completes.
                await Task.Delay(100);
            }
        }

        public override void OnVisible()
        {
            if (IsOffline)
            {
                // Don't start auto update.
            }
            else
            {
                // Offline instances never start polling, since Axis is null for them.
                startAutoUpdatingSwitchValue();
            }
        }

        /// <summary>
        /// Only stops polling; the loop exits after its current delay.
        /// </summary>
        public override Task OnHidden()
        {
            _enableAutoUpdate = false;
            return Task.CompletedTask;
        }

        public override Task RevertInvalidInput_and_SetToModel()
        {
            // Only HomingVM's inputs are reverted; the motion inputs here are left as typed.
            return HomingVM.RevertInvalidInput_and_SetToModel();
        }
    }
}
