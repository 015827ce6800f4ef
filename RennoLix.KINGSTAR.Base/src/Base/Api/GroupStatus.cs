using System;

namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// A snapshot of a group. The array fields hold one element per group axis in the ACS, MCS and
    /// PCS coordinate frames.
    /// </summary>
    public class GroupStatus
    {
        /// <summary>
        /// Current state of the state machine that controls execution of motions.
        /// </summary>
        public GroupState State;

        /// <summary>
        /// If in Error, this field will contain the error code.
        /// </summary>
        public UInt16 MotionError;

        // ACS units are a raw counter unit. If you multiply the actual counter position by the gear pitch
        // you will know the actual position the in user units.


        /// <summary>
        /// Actual position in ACS units as indicated by drive or axis feedback information.
        /// </summary>
        public Double[] AcsPositionActualValue;

        /// <summary>
        /// This is the MCS counterpart of AcsPositionActualValue.
        /// </summary>
        public Double[] McsPositionActualValue;
        /// <summary>
        /// Actual position in PCS units as indicated by drive or axis feedback information.
        /// </summary>
        public Double[] PcsPositionActualValue;

        /// <summary>
        /// Actual position in ACS units as indicated by drive or axis feedback information.
        /// </summary>
        public Double[] AcsPositionSetValue;
        /// <summary>
        /// Actual position in MCS units as indicated by drive or axis feedback information.
        /// </summary>
        public Double[] McsPositionSetValue;

        /// <summary>
        /// Actual position in PCS units as indicated by drive or axis feedback information.
        /// </summary>
        public Double[] PcsPositionSetValue;

        /// <summary>
        /// Actual speed in ACS units as indicated by drive.
        /// </summary>
        public Double[] AcsVelocityActualValue;
        /// <summary>
        /// Actual speed in MCS units as indicated by drive.
        /// </summary>
        public Double[] McsVelocityActualValue;
        /// <summary>
        /// Actual speed in PCS units as indicated by drive.
        /// </summary>
        public Double[] PcsVelocityActualValue;

        /// <summary>
        /// Actual speed in ACS units as indicated by drive.
        /// </summary>
        public Double[] AcsVelocitySetValue;
        /// <summary>
        /// Actual speed in MCS units as indicated by drive.
        /// </summary>
        public Double[] McsVelocitySetValue;
        /// <summary>
        /// Actual speed in PCS units as indicated by drive.
        /// </summary>
        public Double[] PcsVelocitySetValue;

        /// <summary>
        /// Actual acceleration in ACS units as indicated by drive.
        /// </summary>
        public Double[] AcsAccelerationActualValue;
        /// <summary>
        /// Actual acceleration in MCS units as indicated by drive.
        /// </summary>
        public Double[] McsAccelerationActualValue;
        /// <summary>
        /// Actual acceleration in PCS units as indicated by drive.
        /// </summary>
        public Double[] PcsAccelerationActualValue;

        /// <summary>
        /// Actual acceleration in ACS units as indicated by drive.
        /// </summary>
        public Double[] AcsAccelerationSetValue;
        /// <summary>
        /// Actual acceleration in MCS units as indicated by drive.
        /// </summary>
        public Double[] McsAccelerationSetValue;
        /// <summary>
        /// Actual acceleration in PCS units as indicated by drive.
        /// </summary>
        public Double[] PcsAccelerationSetValue;

        /// <summary>
        /// Path Velocity in MCS units as indicated by drive.
        /// </summary>
        public Double PathVelocityActualValue;
        /// <summary>
        /// Path Velocity in MCS units as indicated by drive.
        /// </summary>
        public Double PathVelocitySetValue;

        /// <summary>
        /// Path acceleration in MCS units as indicated by drive.
        /// </summary>
        public Double PathAccelerationActualValue;
        /// <summary>
        /// Path acceleration in MCS units as indicated by drive.
        /// </summary>
        public Double PathAccelerationSetValue;

    }
}
