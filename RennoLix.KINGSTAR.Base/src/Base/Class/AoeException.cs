/*
 * Defines an exception that carries an AoeError code and turns that code into readable English
 * text. Constructors that take an error build the message through GetMessage, optionally prefixed
 * with a command name, and store the code in Error. Constructors that take only a string leave
 * Error at its default. Error also survives binary serialization: GetObjectData writes it under
 * the name "Error", and the protected deserialization constructor reads it back only when that
 * entry is present.
 */
using System;
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The Serializable attribute, together with the deserialization constructor and the
    /// GetObjectData override below, lets the exception be serialized and restored with its Error
    /// code intact.
    /// </summary>
    [Serializable]
    public class AoeException : Exception
    {
        /// <summary>
        /// Leaves Message at the base Exception default and Error at the enum's default, the member
        /// with numeric value zero.
        /// </summary>
        public AoeException()
            : base()
        {
        }

        /// <summary>
        /// Static and free of side effects, so callers can format a code without creating an
        /// exception. Each listed member maps to one fixed sentence. Any other value, such as an
        /// integer cast to AoeError that no case names, falls through to the default branch.
        /// </summary>
        public static string GetMessage(AoeError code)
        {
            switch (code)
            {
                case AoeError.errAoeNoError:
                    return "The command succeeded";
                case AoeError.errAoeInternalError:
                    return "Device internal error";
                case AoeError.errAoeNoRTime:
                    return "No runtime available";
                case AoeError.errAoeLockedMemoryError:
                    return "The memory is locked";
                case AoeError.errAoeMailBoxError:
                    return "Mailbox transfer error";
                case AoeError.errAoeWrongHMsg:
                    return "The message header is wrong";
                case AoeError.errAoeTargetPortNotFound:
                    return "The AoE target port was not found";
                case AoeError.errAoeTargetMachineNotFound:
                    return "The AoE target machine was not found";
                case AoeError.errAoeUnknownCommandID:
                    return "The command ID is unknown";
                case AoeError.errAoeBadTaskID:
                    return "The task ID is incorrect";
                case AoeError.errAoeNoIO:
                    return "No IO available";
                case AoeError.errAoeUnknwonAmsCommand:
                    return "The AMS command is unknown";
                case AoeError.errAoeWin32Error:
                    return "An error occured in windows";
                case AoeError.errAoePortNotConnected:
                    return "The target port is not connected";
                case AoeError.errAoeInvalidAmsLength:
                    return "The AMS length is invalid";
                case AoeError.errAoeInvalidAmsNetID:
                    return "The AMS network ID is invalid";
                case AoeError.errAoeLowInstallLevel:
                    return "The installation is not valid";
                case AoeError.errAoeNoDebug:
                    return "Debug is not supported";
                case AoeError.errAoePortDisabled:
                    return "The target port is disabled";
                case AoeError.errAoePortConnected:
                    return "The target port is connected";
                case AoeError.errAoeAmsSyncWin32Error:
                    return "The synchronization failed in Windows";
                case AoeError.errAoeSyncTimeOut:
                    return "The synchronization timed out";
                case AoeError.errAoeAmsSyncAmsError:
                    return "The synchronization failed in the AMS";
                case AoeError.errAoeAmsSyncNoIndexMap:
                    return "There is no synchronization Index map available";
                case AoeError.errAoeInvalidAmsPort:
                    return "The target port is invalid";
                case AoeError.errAoeNoMemory:
                    return "There is no memory availabled";
                case AoeError.errAoeTCPSendError:
                    return "A TCP send failed";
                case AoeError.errAoeHostUnreachable:
                    return "The target hist is unreachable";
                case AoeError.errAoeNoLockedMemory:
                    return "There is no locked memory available";
                case AoeError.errAoeMailboxFull:
                    return "The mailbox is full";
                case AoeError.errAoeDeviceError:
                    return "An error occured in the device";
                case AoeError.errAoeDeviceServiceNotSupported:
                    return "The device does not support AoE";
                case AoeError.errAoeDeviceInvalidGroup:
                    return "The group is invalid";
                case AoeError.errAoeDeviceInvalidOffset:
                    return "The offset is invalid";
                case AoeError.errAoeDeviceInvalidAccess:
                    return "The requested access is invalid";
                case AoeError.errAoeDeviceInvalidSize:
                    return "The size is invalid";
                case AoeError.errAoeDeviceInvalidData:
                    return "The data provided is invalid";
                case AoeError.errAoeDeviceNotReady:
                    return "The device is not ready for the request";
                case AoeError.errAoeDeviceBusy:
                    return "The device is busy";
                case AoeError.errAoeDeviceInvalidContext:
                    return "The current context does not allow this request";
                case AoeError.errAoeDeviceNoMemory:
                    return "The device has no memory available";
                case AoeError.errAoeDeviceInavlidParam:
                    return "A parameter is invalid";
                case AoeError.errAoeDeviceNotFound:
                    return "The device was not found";
                case AoeError.errAoeDeviceSyntaxError:
                    return "The request syntax is incorrect";
                case AoeError.errAoeDeviceIncompatible:
                    return "The device is not compatible with the request";
                case AoeError.errAoeDeviceSymbolNotFound:
                    return "The symbol table was not found";
                case AoeError.errAoeDeviceSymbolVersionInvalid:
                    return "The device symbol version is invalid";
                case AoeError.errAoeDeviceInvalidState:
                    return "The current device state is invalid";
                case AoeError.errAoeDeviceTransModeNotSupported:
                    return "The device does not support this transport mode";
                case AoeError.errAoeDeviceNotifyHandleInvalid:
                    return "The device notification handle is invalid";
                case AoeError.errAoeDeviceClientUnknown:
                    return "The client device is unknown";
                case AoeError.errAoeDeviceNoMoreHandles:
                    return "The device has no handles available";
                case AoeError.errAoeDeviceInvalidWatchsize:
                    return "The watch size is invalid";
                case AoeError.errAoeDeviceNotInitialized:
                    return "The device is not initialized";
                case AoeError.errAoeDeviceTimeOut:
                    return "The device timed out";
                case AoeError.errAoeDeviceNoInterface:
                    return "There is no interface in the device";
                case AoeError.errAoeDeviceInvalidInterface:
                    return "The device interface is invalid";
                case AoeError.errAoeDeviceInvalidCLSID:
                    return "The device CLSID is invalid";
                case AoeError.errAoeDeviceInvalidObjectID:
                    return "The device object ID is invalid";
                case AoeError.errAoeClientError:
                    return "An error happened in the client";
                case AoeError.errAoeClientInvalidParameter:
                    return "A client parameter is invalid";
                case AoeError.errAoeClientListEmpty:
                    return "The client list is empty";
                case AoeError.errAoeClientVaraiableInUse:
                    return "The variable is used by a client";
                case AoeError.errAoeClientDuplicateInvokeID:
                    return "This invoke ID is already used";
                case AoeError.errAoeClientSyncTimeOut:
                    return "The client synchronization timed out";
                case AoeError.errAoeClientW32OR:
                    return "Windows client error";
                case AoeError.errAoeClientTimeoutInvalid:
                    return "The client timeout is invalid";
                case AoeError.errAoeClientPortNotOpen:
                    return "The client port is not openned";
                case AoeError.errAoeClientNoAmsAddr:
                    return "The client does not have an AMS address";
                case AoeError.errAoeClientSyncInternal:
                    return "The client internal synchronization failed";
                case AoeError.errAoeClientAddHash:
                    return "Adding a hash for the client";
                case AoeError.errAoeClientRemoveHash:
                    return "Removing a hash from the client";
                case AoeError.errAoeClientNoMoreSymbols:
                    return "The are no more symbols in the client";
                case AoeError.errAoeClientSyncResInvalid:
                    return "The client synchronization resolution is invalid";
                case AoeError.errAoeClientSyncPortLocked:
                    return "The client synchronization port is locked";
                case AoeError.errAoeClientQueueFull:
                    return "The client queue is full";
                default:
                    // The "X" format writes the enum's underlying numeric value in hexadecimal,
                    // zero-padded to two digits per byte of the underlying type. For an int-based
                    // enum, a value of 1792 gives "Unknown Error code: 00000700".
                    return "Unknown Error code: " + code.ToString("X");
            }
        }

        /// <summary>
        /// The base message is computed from the code before the body runs. Error is assigned only
        /// afterwards, because a base-constructor call cannot set properties.
        /// </summary>
        public AoeException(AoeError error)
            : base(GetMessage(error))
        {
            this.Error = error;
        }

        /// <summary>
        /// Same message as the single-argument form. innerException is also passed to the base
        /// class, so it appears as InnerException and the cause chain is kept.
        /// </summary>
        public AoeException(AoeError error, Exception innerException)
            : base(GetMessage(error), innerException)
        {
            this.Error = error;
        }

        /// <summary>
        /// Prefixes the looked-up text with the command name and a colon. For example, command
        /// "Read" with errAoeDeviceTimeOut gives the message "Read: The device timed out". A null
        /// command concatenates as an empty string, leaving ": The device timed out".
        /// </summary>
        public AoeException(string command, AoeError error)
            : base(command + ": " + GetMessage(error))
        {
            this.Error = error;
        }

        /// <summary>
        /// Combines the command prefix of the previous overload with an inner exception; Error is
        /// set the same way.
        /// </summary>
        public AoeException(string command, AoeError error, Exception innerException)
            : base(command + ": " + GetMessage(error), innerException)
        {
            this.Error = error;
        }

        /// <summary>
        /// Uses free text as the message and does not assign Error, so Error keeps its default
        /// value whatever the message says.
        /// </summary>
        public AoeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Like the string-only constructor but keeps the inner exception; Error again stays at its
        /// default.
        /// </summary>
        public AoeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This is the standard deserialization constructor. The base Exception state and Error are
        /// read from serializationInfo here.
        /// </summary>
        protected AoeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
            // Scans the entries before reading because SerializationInfo.GetValue throws a
            // SerializationException when a name is missing. With this check, data written without
            // an "Error" entry still deserializes, and Error simply stays at its default.
            foreach (SerializationEntry entry in serializationInfo)
            {
                // This name must match the one written in GetObjectData. Changing either string
                // alone would make restored exceptions silently lose their code.
                if (entry.Name == "Error")
                {
                    // GetValue with the AoeError type converts the stored value back to the enum;
                    // the result is assigned only after the base constructor has restored the
                    // standard Exception state.
                    this.Error = (AoeError)serializationInfo.GetValue("Error", typeof(AoeError));
                    // Stops at the first match. SerializationInfo rejects duplicate names when
                    // values are added, so no second "Error" entry can exist.
                    break;
                }
            }
        }

        /// <summary>
        /// Runs when the exception is serialized and adds the Error code to the standard Exception
        /// data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call comes first and writes the standard Exception state, such as message
            // and inner exception. The custom value is then added alongside it, under a name that
            // must not clash with the base entries because AddValue throws on a duplicate name.
            base.GetObjectData(info, context);
            // Stores the code with its declared enum type so the deserialization constructor can
            // read it back with GetValue using the same type.
            info.AddValue("Error", this.Error, typeof(AoeError));
        }

        /// <summary>
        /// Message is fixed when the exception is built, so assigning Error later through this
        /// public setter does not change the text that Message returns.
        /// </summary>
        public AoeError Error { get; set; }
    }
}
