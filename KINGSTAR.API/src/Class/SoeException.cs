using RennoLix.KINGSTAR.API;
using System;
using System.Runtime.Serialization;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Class {
    /// <summary>The exception that is thrown when a SoE/ SERCOS service (error code) return the values that don't indicate success.</summary>
    [Serializable]
    public class SoeException : Exception {
        /// <summary>Initializes a new instance of the <see cref="SoeException"/> class.</summary>
        public SoeException() { }
        /// <summary>Provides a short message related to the <see cref="SoeError"/> code.</summary>
        /// <param name="code">The sercos error code (<see cref="SoeError"/>).</param>
        public static string GetMessage(SoeError code) {
            // Maps each SoE/sercos code to a fixed English text; errSoeNoError and
            // errSoeChannelNoError still return a message, so this can build an exception for a
            // success code.
            switch (code) {
                case SoeError.errSoeNoError: return "No detected error in the service channel";
                case SoeError.errSoeNotOpened: return "Service channel not open";
                case SoeError.errSoeInvalidAccessClosing: return "Invalid access to closing the service channel";
                case SoeError.errSoeNoIdn: return "No valid IDN";
                case SoeError.errSoeIdnInvalidAccess: return "Invalid access to IDN";
                case SoeError.errSoeNoName: return "No name";
                case SoeError.errSoeNameTooShort: return "Name transmission too short";
                case SoeError.errSoeNameTooLong: return "Name transmission too long";
                case SoeError.errSoeNameReadOnly: return "Name cannot be changed (read only)";
                case SoeError.errSoeNameWriteProtected: return "Name is write-protected at this time";
                case SoeError.errSoeAttributeTooShort: return "Attribute transmission too short";
                case SoeError.errSoeAttributeTooLong: return "Attribute transmission too long";
                case SoeError.errSoeAttributeReadOnly: return "Attribute cannot be changed (read only)";
                case SoeError.errSoeAttributeWriteProtected: return "Attribute is write-protected at this time";
                case SoeError.errSoeNoUnits: return "No units";
                case SoeError.errSoeUnitTooShort: return "Unit transmission too short";
                case SoeError.errSoeUnitTooLong: return "Unit transmission too long";
                case SoeError.errSoeUnitReadOnly: return "Unit cannot be changed (read only)";
                case SoeError.errSoeUnitWriteProtected: return "Unit is write-protected at this time";
                case SoeError.errSoeNoMinInput: return "No minimum input value";
                case SoeError.errSoeMinInputTooShort: return "Minimum input value transmission too short";
                case SoeError.errSoeMinInputTooLong: return "Minimum input value transmission too long";
                case SoeError.errSoeMinInputReadOnly: return "Minimum input value cannot be changed (read only)";
                case SoeError.errSoeMinInputWriteProtected: return "Minimum input value is write-protected at this time";
                case SoeError.errSoeNoMaxInput: return "No maximum input value";
                case SoeError.errSoeMaxInputTooShort: return "Maximum input value transmission too short";
                case SoeError.errSoeMaxInputTooLong: return "Maximum input value transmission too long";
                case SoeError.errSoeMaxInputReadOnly: return "Maximum input value cannot be changed (read only)";
                case SoeError.errSoeMaxInputWriteProtected: return "Maximum input value is write-protected at this time";
                case SoeError.errSoeDataTooShort: return "Operation data transmission too short";
                case SoeError.errSoeDataTooLong: return "Operation data transmission too long";
                case SoeError.errSoeDataReadOnly: return "Operation data cannot be changed (read only)";
                case SoeError.errSoeDataWriteProtected: return "Operation data is write-protected at this communication phase";
                case SoeError.errSoeDataBellowMin: return "Operation data is less than the minimum input value";
                case SoeError.errSoeDataOverMax: return "Operation data is greater than the maximum input value";
                // The leading space is part of the message text.
                case SoeError.errSoeDataInvalid: return " Invalid operation data: Configured IDN is not supported, invalid bit number or bit combination";
                case SoeError.errSoeDataPasswordProtected: return "Operation data write protected by a password";
                // The leading space is part of the message text.
                case SoeError.errSoeDataInPdo: return " Operation data is write protected: It is configured cyclically";
                case SoeError.errSoeDataInvalidAddress: return "Invalid indirect addressing: (for example, data container, list handling)";
                case SoeError.errSoeDataWriteDisabled: return "Operation data is write protected, due to other settings (for instance operating mode, subdevice is activated, and so on)";
                case SoeError.errSoeDataInvalidFloat: return "Invalid floating point number";
                case SoeError.errSoeDataParamProtected: return "Operation data is write protected at parameterization level";
                case SoeError.errSoeDataOpProtected: return "Operation data is write protected at operating level";
                case SoeError.errSoeCommandAlreadyActive: return "Procedure command already active";
                case SoeError.errSoeCommandNotInterruptible: return "Procedure command not interruptible";
                case SoeError.errSoeCommandNotExecutableNow: return "Procedure command at this time not executable (for example, in this phase the procedure command cannot be activated)";
                case SoeError.errSoeCommandNotExecutable: return "Procedure command not executable (invalid or false parameters)";
                case SoeError.errSoeCommandInvalidLength: return "The received current length of parameter with variable length does not match to expectation";
                case SoeError.errSoeIdnInvalid: return "IDN in S-0-0394 not valid";
                case SoeError.errSoeEmptyList: return "Empty list in S-0-0397 not allowed for write access";
                case SoeError.errSoeListTooLong: return "Maximum length of the list in S -0-0394 is exceeded by take-over of the list segment";
                case SoeError.errSoeReadTooLong: return "Read access only: The length of the list segment as of the list index exceeds the current length of the list in S -0-0394";
                case SoeError.errSoeIdnWriteProtected: return "IDN in S-0-0394 is write protected";
                case SoeError.errSoeSegmentDataBellowMin: return "Operation data in list segment is less than the minimum input value";
                case SoeError.errSoeSegmentDataAboveMax: return "Operation data in list segment is greater than the maximum input value";
                case SoeError.errSoeListInvalidIndex: return "Invalid list index in S-0-0395";
                case SoeError.errSoeParameterNotSegment: return "Parameter in IDN S-0-0394 does not have variable length";
                case SoeError.errSoeIdnNotPermitted: return "IDN S-0-0397 not permitted as data in S-0-0394";
                case SoeError.errSoeChannelNoError: return "No error";
                case SoeError.errSoeChannelNotAvailable: return "Service channel (temporarily) not available";
                case SoeError.errSoeChannelEngaged: return "Service channel engaged by an application";
                case SoeError.errSoeChannelBusy: return "Service channel busy, slave is processing previous request";
                case SoeError.errSoeSlaveNotReachable: return "Sercos Slave not reachable";
                case SoeError.errSoeChannelAborted: return "Service channel transaction aborted";
                case SoeError.errSoeChannelReadOnly: return "Writing this element is not supported by the service channel";
                // Unlisted codes are shown in hexadecimal.
                default: return "Unknown Error code: " + code.ToString("X");

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified error code.
        /// </summary>
        /// <param name="error">The error code (<see cref="SoeError"/>).</param>
        public SoeException(SoeError error)
            : base(GetMessage(error)) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified error code and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="error">The error code (<see cref="SoeError"/>).</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public SoeException(SoeError error, Exception innerException)
            : base(GetMessage(error), innerException) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified command name and an error code.
        /// </summary>
        /// <param name="command">The name of the KINGSTAR command</param>
        /// <param name="error">The eror code (<see cref="SoeError"/>).</param>
        public SoeException(string command, SoeError error)
            : base(command + ": " + GetMessage(error)) { Error = error; }
        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified command name and error code, and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="command">The name of the KINGSTAR command</param>
        /// <param name="error">The error code (<see cref="SoeError"/>).</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public SoeException(string command, SoeError error, Exception innerException)
            : base(command + ": " + GetMessage(error), innerException) { Error = error; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public SoeException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public SoeException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SoeException"/> class with serialized data.
        /// </summary>
        /// <param name="serializationInfo">The object that holds the serialized object data.</param>
        /// <param name="streamingContext">The contextual information about the source or destination.</param>
        protected SoeException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }

        /// <summary>Gets or sets the <see cref="SoeError"/> value which indicate the error that occurred during the KINGSTAR command call.</summary>
        public SoeError Error { get; set; }
    }
}
