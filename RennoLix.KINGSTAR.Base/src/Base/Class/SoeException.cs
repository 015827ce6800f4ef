/*
 * Turns a Sercos-over-EtherCAT (SoE) error code into an exception whose message spells out the
 * code, and keeps the code itself in Error. The SoE read and write methods of Slave throw it when
 * the slave rejects a request: they cast the status's InSyncLatch value to SoeError and pass their
 * own method name, for example "SoeWriteSsc". Every code-taking constructor builds its text
 * through GetMessage and then stores the code. The message-only constructors leave Error at its
 * default value. GetObjectData and the protected constructor carry Error across serialization,
 * next to the base Exception state.
 */
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// SoE Exception
    /// </summary>
    [Serializable()]
    public class SoeException : Exception
    {
        /// <summary>
        /// No message text is supplied and Error is never assigned, so it keeps the enum's default
        /// value (underlying zero), whichever member that maps to.
        /// </summary>
        public SoeException() : base() { }

        /// <summary>
        /// Static and public so the constructors can call it inside their base(...) initializers,
        /// before any instance state exists; callers may also use it to describe a code without
        /// building an exception.
        /// </summary>
        public static String GetMessage(SoeError code)
        {
            // Each case returns directly, so a code matches at most one fixed text. Values outside
            // the listed members fall through to the default branch instead of failing.
            switch (code)
            {
                // The service-channel layer has its own "no error" member further down
                // (errSoeChannelNoError). The two members give different texts, so the wording
                // shows which layer reported the result.
                case SoeError.errSoeNoError:
                    return "No detected error in the service channel";
                case SoeError.errSoeNotOpened:
                    return "Service channel not open";
                case SoeError.errSoeInvalidAccessClosing:
                    return "Invalid access to closing the service channel";
                case SoeError.errSoeNoIdn:
                    return "No valid IDN";
                case SoeError.errSoeIdnInvalidAccess:
                    return "Invalid access to IDN";
                case SoeError.errSoeNoName:
                    return "No name";
                case SoeError.errSoeNameTooShort:
                    return "Name transmission too short";
                case SoeError.errSoeNameTooLong:
                    return "Name transmission too long";
                case SoeError.errSoeNameReadOnly:
                    return "Name cannot be changed (read only)";
                case SoeError.errSoeNameWriteProtected:
                    return "Name is write-protected at this time";
                case SoeError.errSoeAttributeTooShort:
                    return "Attribute transmission too short";
                case SoeError.errSoeAttributeTooLong:
                    return "Attribute transmission too long";
                case SoeError.errSoeAttributeReadOnly:
                    return "Attribute cannot be changed (read only)";
                case SoeError.errSoeAttributeWriteProtected:
                    return "Attribute is write-protected at this time";
                case SoeError.errSoeNoUnits:
                    return "No units";
                case SoeError.errSoeUnitTooShort:
                    return "Unit transmission too short";
                case SoeError.errSoeUnitTooLong:
                    return "Unit transmission too long";
                case SoeError.errSoeUnitReadOnly:
                    return "Unit cannot be changed (read only)";
                case SoeError.errSoeUnitWriteProtected:
                    return "Unit is write-protected at this time";
                case SoeError.errSoeNoMinInput:
                    return "No minimum input value";
                case SoeError.errSoeMinInputTooShort:
                    return "Minimum input value transmission too short";
                case SoeError.errSoeMinInputTooLong:
                    return "Minimum input value transmission too long";
                case SoeError.errSoeMinInputReadOnly:
                    return "Minimum input value cannot be changed (read only)";
                case SoeError.errSoeMinInputWriteProtected:
                    return "Minimum input value is write-protected at this time";
                case SoeError.errSoeNoMaxInput:
                    return "No maximum input value";
                case SoeError.errSoeMaxInputTooShort:
                    return "Maximum input value transmission too short";
                case SoeError.errSoeMaxInputTooLong:
                    return "Maximum input value transmission too long";
                case SoeError.errSoeMaxInputReadOnly:
                    return "Maximum input value cannot be changed (read only)";
                case SoeError.errSoeMaxInputWriteProtected:
                    return "Maximum input value is write-protected at this time";
                case SoeError.errSoeDataTooShort:
                    return "Operation data transmission too short";
                case SoeError.errSoeDataTooLong:
                    return "Operation data transmission too long";
                case SoeError.errSoeDataReadOnly:
                    return "Operation data cannot be changed (read only)";
                case SoeError.errSoeDataWriteProtected:
                    return "Operation data is write-protected at this communication phase";
                case SoeError.errSoeDataBellowMin:
                    return "Operation data is less than the minimum input value";
                case SoeError.errSoeDataOverMax:
                    return "Operation data is greater than the maximum input value";
                case SoeError.errSoeDataInvalid:
                    return " Invalid operation data: Configured IDN is not supported, invalid bit number or bit combination";
                case SoeError.errSoeDataPasswordProtected:
                    return "Operation data write protected by a password";
                case SoeError.errSoeDataInPdo:
                    return " Operation data is write protected: It is configured cyclically";
                case SoeError.errSoeDataInvalidAddress:
                    return "Invalid indirect addressing: (for example, data container, list handling)";
                case SoeError.errSoeDataWriteDisabled:
                    return "Operation data is write protected, due to other settings (for instance operating mode, subdevice is activated, and so on)";
                case SoeError.errSoeDataInvalidFloat:
                    return "Invalid floating point number";
                case SoeError.errSoeDataParamProtected:
                    return "Operation data is write protected at parameterization level";
                case SoeError.errSoeDataOpProtected:
                    return "Operation data is write protected at operating level";
                case SoeError.errSoeCommandAlreadyActive:
                    return "Procedure command already active";
                case SoeError.errSoeCommandNotInterruptible:
                    return "Procedure command not interruptible";
                case SoeError.errSoeCommandNotExecutableNow:
                    return "Procedure command at this time not executable (for example, in this phase the procedure command cannot be activated)";
                case SoeError.errSoeCommandNotExecutable:
                    return "Procedure command not executable (invalid or false parameters)";
                case SoeError.errSoeCommandInvalidLength:
                    return "The received current length of parameter with variable length does not match to expectation";
                case SoeError.errSoeIdnInvalid:
                    return "IDN in S-0-0394 not valid";
                case SoeError.errSoeEmptyList:
                    return "Empty list in S-0-0397 not allowed for write access";
                case SoeError.errSoeListTooLong:
                    return "Maximum length of the list in S -0-0394 is exceeded by take-over of the list segment";
                case SoeError.errSoeReadTooLong:
                    return "Read access only: The length of the list segment as of the list index exceeds the current length of the list in S -0-0394";
                case SoeError.errSoeIdnWriteProtected:
                    return "IDN in S-0-0394 is write protected";
                case SoeError.errSoeSegmentDataBellowMin:
                    return "Operation data in list segment is less than the minimum input value";
                case SoeError.errSoeSegmentDataAboveMax:
                    return "Operation data in list segment is greater than the maximum input value";
                case SoeError.errSoeListInvalidIndex:
                    return "Invalid list index in S-0-0395";
                case SoeError.errSoeParameterNotSegment:
                    return "Parameter in IDN S-0-0394 does not have variable length";
                case SoeError.errSoeIdnNotPermitted:
                    return "IDN S-0-0397 not permitted as data in S-0-0394";
                // This begins the service-channel status codes (availability, busy, aborted,
                // read-only element), as opposed to the IDN element and list errors above. They
                // share the same enum and the same exception type.
                case SoeError.errSoeChannelNoError:
                    return "No error";
                case SoeError.errSoeChannelNotAvailable:
                    return "Service channel (temporarily) not available";
                case SoeError.errSoeChannelEngaged:
                    return "Service channel engaged by an application";
                case SoeError.errSoeChannelBusy:
                    return "Service channel busy, slave is processing previous request";
                case SoeError.errSoeSlaveNotReachable:
                    return "Sercos Slave not reachable";
                case SoeError.errSoeChannelAborted:
                    return "Service channel transaction aborted";
                case SoeError.errSoeChannelReadOnly:
                    return "Writing this element is not supported by the service channel";
                default:
                    // Enum formatting with "X" prints the underlying numeric value in hexadecimal,
                    // zero-padded to the width of the underlying type. For example, an unlisted
                    // value 0x1234 on a 32-bit enum yields "Unknown Error code: 00001234", so
                    // unknown codes still reach the caller.
                    return "Unknown Error code: " + code.ToString("X");
            }
        }

        /// <param name="error">EtherCAT SoE error code</param>
        public SoeException(SoeError error) : base(GetMessage(error))
        {
            // Set after the base constructor has already fixed the message, so handlers can switch
            // on the numeric code instead of parsing text.
            Error = error;
        }

        /// <param name="error">EtherCAT SoE error code</param>
        /// <param name="innerException">inner exception</param>
        public SoeException(SoeError error, Exception innerException) : base(GetMessage(error), innerException)
        {
            // Same code-to-message path as the single-argument form, with the triggering exception
            // kept as InnerException.
            Error = error;
        }

        /// <param name="command">command name</param>
        /// <param name="error">EtherCAT SoE error code</param>
        public SoeException(string command, SoeError error) : base(command + ": " + GetMessage(error))
        {
            // The command name is prepended with a colon. A Slave call rejected with
            // errSoeChannelBusy, for example, reads "SoeReadSsc: Service channel busy, slave is
            // processing previous request".
            Error = error;
        }

        /// <param name="command">command name</param>
        /// <param name="error">EtherCAT SoE error code</param>
        /// <param name="innerException">inner exception</param>
        public SoeException(string command, SoeError error, Exception innerException) : base(command + ": " + GetMessage(error), innerException)
        {
            // Combines the command prefix, the mapped text and an inner exception; Error is stored
            // the same way as in the other code-taking constructors.
            Error = error;
        }

        /// <param name="message">error message</param>
        public SoeException(string message) : base(message)
        {
           
        }

        /// <param name="message">error message</param>
        /// <param name="innerException">inner exception</param>
        public SoeException(string message, Exception innerException) : base(message, innerException)
        {
           
        }

        /// <summary>
        /// EtherCAT SoE error code.
        /// </summary>
        public SoeError Error { get; set; }

        /// <summary>
        /// Required for a [Serializable] exception to be rebuilt from serialized data. The base
        /// Exception state and Error are read from serializationInfo here.
        /// </summary>
        protected SoeException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
            // The entries are scanned instead of calling GetValue("Error") directly, because
            // GetValue throws when the name is absent. Data serialized without an Error entry
            // therefore still deserializes, and Error keeps its default.
            foreach (SerializationEntry entry in serializationInfo)
            {
                // The name must match the key written by GetObjectData exactly; renaming one side
                // without the other silently drops the code on round trip.
                if (entry.Name == "Error")
                {
                    // Requesting typeof(SoeError) makes the formatter return the enum type rather
                    // than its underlying integer, so the cast is a plain unboxing.
                    this.Error = (SoeError)serializationInfo.GetValue("Error", typeof(SoeError));
                    // Names are unique within a SerializationInfo, so nothing further can match
                    // once the entry is found.
                    break;
                }
            }
        }

        /// <summary>
        /// Without this override, serialization would capture only the base Exception fields, and
        /// Error would come back as its default after a round trip.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base state (message, inner exception, stack trace) must be written first; the
            // protected constructor passes the same SerializationInfo to the base constructor,
            // which expects those entries.
            base.GetObjectData(info, context);
            // The explicit type keeps the stored value tagged as SoeError, matching the typed read
            // in the deserialization constructor.
            info.AddValue("Error", this.Error, typeof(SoeError));
        }

    }
}
