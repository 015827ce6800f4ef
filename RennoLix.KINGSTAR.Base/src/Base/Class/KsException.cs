using System;
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.Base.Class {
    /// <summary>
    /// The exception that is thrown when a KINGSTAR Motion Control command return the values that don't indicate success.
    /// </summary>
    [Serializable]
    public class KsException : Exception {
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class.
        /// </summary>
        public KsException() { }
        /// <summary>Provides a short message related to the <see cref="KsError"/> code.</summary>
        /// <param name="code">The Kingstar error code (<see cref="KsError"/>).</param>
        public static string GetMessage(KsError code) {
            // Maps each known error code to a fixed English text; any code not listed falls to the
            // default branch.
            switch (code) {
                case KsError.errNullParameter: return "Null parameter provided";
                case KsError.errWrongParameter: return "A parameter value provided is incorrect";
                case KsError.errSubsystemNotRunning: return "The KINGSTAR subsystem is not running";
                case KsError.errLinkBusy: return "The subsystem is busy and the command could not be sent";
                case KsError.errNoLicense: return "You do not have a valid license for this feature";
                case KsError.errWrongEnvironment: return "This command cannot be used in the current environment";
                case KsError.errVariableUnavailable: return "This variable is not mapped to the PDO";
                case KsError.errVariableSizeIncoherent: return "The size defined for this variable does not match the standard";
                case KsError.errUserCancelled: return "The user canceled the command";
                case KsError.errTimeout: return "The command timed out before completion";
                case KsError.errFeatureUnavailable: return "This feature is not currently available";
                case KsError.errFunctionInUse: return "This function is already being used";
                case KsError.errSlaveRejected: return "The slave rejected the command";
                case KsError.errNotDefined: return "The target object is not initialized";
                case KsError.errWrongSubsystemState: return "The command is not allowed in the current subsystem state";
                case KsError.errWrongSlaveState: return "The command is not allowed in the current slave state";
                case KsError.errNoNicSelected: return "There is no NIC selected for KINGSTAR";
                case KsError.errNicNotFound: return "The selected NIC is not available";
                case KsError.errLinkDisconnected: return "The NIC is not connected to an EtherCAT slave";
                case KsError.errNoSlave: return "There is no EtherCAT hardware connected to the NIC";
                case KsError.errUnknownSlave: return "An unknown slave is connected on the bus";
                case KsError.errNoMemory: return "The memory allocation failed";
                case KsError.errNoFile: return "The file can't be found";
                case KsError.errIncorrectFormat: return "Unexpected data in the file";
                case KsError.errWrongDeviceCount: return "The number of devices connected changed since the bus scan";
                case KsError.errInitFailed: return "Failed to reach Init state";
                case KsError.errPreOpFailed: return "Failed to reach PreOP state";
                case KsError.errSafeOpFailed: return "Failed to reach SafeOP state";
                case KsError.errOpFailed: return "Failed to reach OP state";
                case KsError.errDcFailed: return "DC configuration failed";
                case KsError.errMdpFailed: return "Modular device configuration failed";
                case KsError.errFailed: return "The command failed";
                case KsError.errFileVersionNotSupported: return "The file version is not supported";
                case KsError.errThreadCreation: return "Failed to create thread";
                case KsError.errCabling: return "The EtherCAT hardware cabling is incorrect";
                case KsError.errPacketLost: return "A critical packet was lost";
                case KsError.errInvalidCycleTime: return "The requested cycle time conflicts with the HAL period";
                case KsError.errSystemOverload: return "The system is overloaded";
                case KsError.errWatchdog: return "The watchdog timed out";
                case KsError.errUnexpectedData: return "An incoming packet contains unexpected data";
                case KsError.errSlaveState: return "A slave state is incorrect";
                case KsError.errConfigurationMismatch: return "The slaves on the bus do not match the configuration file";
                case KsError.errWrongControlMode: return "This command cannot be used in the current control mode";
                case KsError.errCommandBufferFull: return "The command buffer is currently full";
                case KsError.errInvalidHandle: return "The command was not found in the command queue";
                case KsError.errWrongAxisState: return "This command cannot be used in the current axis state";
                case KsError.errNoSensorDefined: return "The sensors required for this command are not defined";
                case KsError.errFollowingError: return "The position lag exceeded the maximum value";
                case KsError.errMinimumLimit: return "The axis reached the negative limit";
                case KsError.errMaximumLimit: return "The axis reached the positive limit";
                case KsError.errCommandJump: return "The new position target is too far";
                case KsError.errWrongGroupState: return "This command cannot be used in the current group state";
                case KsError.errSdoToggleBit: return "SDO error: Toggle bit not changed";
                case KsError.errSdoTimeout: return "SDO error: SDO protocol timeout";
                case KsError.errSdoCommandSpecifier: return "SDO error: Client/Server command specifier not valid or unknown";
                case KsError.errSdoOutOfMemory: return "SDO error: Out of memory";
                case KsError.errSdoUnsupportedAccess: return "SDO error: Unsupported access to an object";
                case KsError.errSdoWriteOnly: return "SDO error: Attempt to read a write only object";
                case KsError.errSdoReadOnly: return "SDO error: Attempt to write a read only object";
                case KsError.errSdoSubindexReadOnly: return "SDO error: Subindex cannot be written, Subindex 0 must be 0 for write access";
                case KsError.errSdoNoCompleteAccess: return "SDO error: SDO complete access not supported for objects of variable length such as ENUM object types";
                case KsError.errSdoObjectTooLong: return "SDO error: Object length exceeds mailbox size";
                case KsError.errSdoObjectInPdo: return "SDO error: Object mapped to RxPDO, SDO Download blocked";
                case KsError.errSdoObjectNotExist: return "SDO error: The object does not exist in the object directory";
                case KsError.errSdoNoPdoMapping: return "SDO error: The object cannot be mapped into the PDO";
                case KsError.errSdoPdoLengthExceeded: return "SDO error: The number and length of the objects mapped would exceed the PDO length";
                case KsError.errSdoParameterIncompatible: return "SDO error: General parameter incompatibility reason";
                case KsError.errSdoInternalIncompatible: return "SDO error: General internal incompatibility in the device";
                case KsError.errSdoHardwareError: return "SDO error: Access failed due to hardware error";
                case KsError.errSdoLengthIncorrect: return "SDO error: Data type does not match, length of service parameter does not match";
                case KsError.errSdoLengthTooHigh: return "SDO error: Data type does not match, length of service parameter too high";
                case KsError.errSdoLengthTooLow: return "SDO error: Data type does not match, length of service parameter too low";
                case KsError.errSdoSubindexNotExist: return "SDO error: Subindex does not exist";
                case KsError.errSdoValueOutOfRange: return "SDO error: Value range of parameter exceeded";
                case KsError.errSdoValueTooHigh: return "SDO error: Value of parameter written too high";
                case KsError.errSdoValueTooLow: return "SDO error: Value of parameter written too low";
                case KsError.errSdoMaxBelowMin: return "SDO error: Maximum value less than minimum value";
                case KsError.errSdoGeneralError: return "SDO error: General error";
                case KsError.errSdoCannotTransfer: return "SDO error: Data cannot be transferred or stored to the application";
                case KsError.errSdoCannotTransferLocal: return "SDO error: Data cannot be transferred or stored to the application because of local control";
                case KsError.errSdoWrongState: return "SDO error: Data cannot be transferred or stored to the application because of the present device state";
                case KsError.errSdoDictionaryNotAvailable: return "SDO error: Object dictionary dynamic generation fails or no object dictionary is present";
                // Unknown codes are shown as their hexadecimal value, so codes added later still
                // produce a readable message.
                default: return "Unknown Error code: " + code.ToString("X");

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified error code.
        /// </summary>
        /// <param name="error">The error code (<see cref="KsError"/>).</param>
        public KsException(KsError error)
            : base(GetMessage(error)) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified error code and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="error">The error code (<see cref="KsError"/>).</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public KsException(KsError error, Exception innerException)
            : base(GetMessage(error), innerException) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified command name and an error code.
        /// </summary>
        /// <param name="command">The name of the KINGSTAR command</param>
        /// <param name="error">The eror code (<see cref="KsError"/>).</param>
        public KsException(string command, KsError error)
            : base(command + ": " + GetMessage(error)) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified command name and error code, and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="command">The name of the KINGSTAR command</param>
        /// <param name="error">The error code (<see cref="KsError"/>).</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public KsException(string command, KsError error, Exception innerException)
            : base(command + ": " + GetMessage(error), innerException) { Error = error; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public KsException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public KsException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="KsException"/> class with serialized data.
        /// </summary>
        /// <param name="serializationInfo">The object that holds the serialized object data.</param>
        /// <param name="streamingContext">The contextual information about the source or destination.</param>
        protected KsException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) {
            foreach (SerializationEntry entry in serializationInfo) {
                if (entry.Name == "Error") {
                    this.Error = (KsError)serializationInfo.GetValue("Error", typeof(KsError));
                    break;
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("Error", this.Error, typeof(KsError));
        }

        /// <summary>
        /// Gets or sets the <see cref="KsError"/> value which indicate the error that occurred during the KINGSTAR command call.
        /// </summary>
        public KsError Error { get; set; }
    }
}
