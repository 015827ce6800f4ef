using System;

namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// A snapshot of one axis's state machines, switches, flags and feedback values.
    /// </summary>
    public class AxisStatus
    {
        /// <summary>
        /// Current state of the state machine that controls execution of motions.
        /// </summary>
        public AxisState State;

        /// <summary>
        /// Current state of the state machine that controls execution of motion commands. Most important
        /// for determining the result of a problem.
        /// </summary>
        public McMotionState Motion;

        /// <summary>
        /// Current direction of the axis motion.
        /// </summary>
        public McDirection Direction;

        /// <summary>
        /// Home switch
        /// </summary>
        public bool HomeAbsSwitch;

        /// <summary>
        /// Positive Limit switch
        /// </summary>
        public bool LimitSwitchPositive;

        /// <summary>
        /// Negative Limit switch
        /// </summary>
        public bool LimitSwitchNegative;

        /// <summary>
        /// Is axis in simulation mode
        /// </summary>
        public bool Simulation;

        /// <summary>
        /// Is communication up and running
        /// </summary>
        public bool CommunicationReady;

        /// <summary>
        /// Is the axis ready for power on
        /// </summary>
        public bool ReadyForPowerOn;

        /// <summary>
        /// Is the power on or not
        /// </summary>
        public bool PowerOn;

        /// <summary>
        /// Has the axis be homed.
        /// Some motions require HomeDone flag to be true to do motions
        /// </summary>
        public bool IsHomed;

        /// <summary>
        /// Executed a motion that tried to move outside the soft limits.
        /// </summary>
        public bool Warning;

        /// <summary>
        /// The flag's meaning is not defined by any code shown.
        /// </summary>
        public bool PowerOnPositive;

        /// <summary>
        /// The flag's meaning is not defined by any code shown.
        /// </summary>
        public bool PowerOnNegative;


        /// <summary>
        /// If in Error, this field will contain the error code.
        /// </summary>
        public UInt16 MotionError;

        /// <summary>
        /// Current Axis position feedback in ACS units.
        /// </summary>
        public Double PositionActualValue;

        /// <summary>
        /// The value read from the second encoder or driver system.
        /// </summary>
        public Double PositionSecondValue;

        /// <summary>
        /// Current input from driver or motion generator to the servo. Usually same as PositionCommandValue,
        /// unless they both do position processing.
        /// </summary>
        public Double PositionSetValue;

        /// <summary>
        /// Position command output to drive, usually results from combination of initial position command 
        /// plus feedback corrections (position tracking errors).
        /// </summary>
        public Double PositionCommandValue;

        /// <summary>
        /// Actual velocity in ACS units.
        /// </summary>
        public Double VelocityActualValue;

        /// <summary>
        /// Current input from driver or motion generator. Usually same as VelocityCommandValue, unless
        /// they both do velocity processing.
        /// </summary>
        public Double VelocitySetValue;

        /// <summary>
        /// Actual torque / force in ACS units.
        /// </summary>
        public Double TorqueActualValue;

        /// <summary>
        /// Current input from driver or motion generator. Usually same as TorqueCommandValue, unless
        /// they both do torque processing.
        /// </summary>
        public Double TorqueSetValue;

        /// <summary>
        /// Difference between position feedback and position command.
        /// </summary>
        public Double FollowingError;

        /// <summary>
        /// Electric current consumption.
        /// </summary>
        public Double ActualCurrent;

        /// <summary>
        /// Information about current state of digital inputs.
        /// </summary>
        public UInt32 DigitalInputs;

        /// <summary>
        /// Information about current state of digital outputs.
        /// </summary>
        public UInt32 DigitalOutputs;

    }
}
