// Stands in for the real-time subsystem's message bus (RTX64MessageBusManaged): the message,
// queue, event and note types its callers (014, 015, 016, 017, 028, 033) name, one spelling each.
using System.Runtime.InteropServices;

namespace RTX64MessageBusManaged
{
    public enum RTMB_MESSAGE_TYPE
    {
        RTMB_MESSAGE_NOT_DEFINED = 0,
        RTMB_MESSAGE_STRING,
        RTMB_APPLICATION_MESSAGE,
        RTMB_MESSAGE_SUBSYSTEM,
        RTMB_MESSAGE_SUBSYSTEM_EVENT,
        RTMB_MESSAGE_PROPERTY_CHANGED,
        RTMB_MESSAGE_PROPERTY_VALUE,
        RTMB_MESSAGE_SUBSYSTEM_INFO,
        RTMB_MESSAGE_RTX64_VERSION,
        RTMB_MESSAGE_AVERAGE_CPU_TIME,
        RTMB_MESSAGE_VERSION_NO,
        RTMB_MESSAGE_QUEUE,
        RTMB_MESSAGE_SHOW_NOTE,
        RTMB_SHMEM_MESSAGE,
        RTMB_SERVICE_MESSAGE,
        RTMB_SERVICE_MESSAGE_RESPONSE,
        RTMB_SECURE_MESSAGE
    }

    public enum RTMB_SUBSYSTEM_EVENT
    {
        RTMB_SUBSYSTEM_EVENT_STARTED = 0,
        RTMB_SUBSYSTEM_EVENT_STOPPING,
        RTMB_SUBSYSTEM_EVENT_STOPPED,
        RTMB_SUBSYSTEM_EVENT_RESTARTING,
        RTMB_SUBSYSTEM_EVENT_RESTARTED,
        RTMB_SUBSYSTEM_EVENT_PROCESS_STARTED,
        RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED,
        RTMB_SUBSYSTEM_EVENT_ALL_NT_OBJECTS_RELEASED,
        RTMB_SUBSYSTEM_EVENT_HARD_REALTIME_INITIALIZED
    }

    public enum RTMB_NOTE_ICON
    {
        RTMB_NOTE_ICON_INFORMATION = 0,
        RTMB_NOTE_ICON_WARNING,
        RTMB_NOTE_ICON_ERROR
    }

    /// <summary>Well-known queue ids; 100000 is the local computer's note context.</summary>
    public enum MessageRegistry
    {
        RTX64_CONTROL_PANEL_QUEUE_ID = 100001,
        SUBSYSTEM_EVENT_QUEUE_ID = 100002,
        PROPERTY_CHANGE_MSG_QUEUE_ID = 100003
    }

    /// <summary>A note for the desktop, posted with RTMB_MESSAGE_SHOW_NOTE.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyMessage
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Title;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Body;
        public int IconType;
    }

    /// <summary>Body of RTMB_MESSAGE_SUBSYSTEM_EVENT: three little-endian ints (event, process id, thread id).</summary>
    public class SubsystemEventMessage
    {
        public int SubsystemEvent;
        public int ProcessID;
        public int ThreadID;
    }

    /// <summary>Body of RTMB_MESSAGE_PROPERTY_CHANGED: two BinaryWriter strings (class name, property name).</summary>
    public class PropertyChangedMessage
    {
        public string ClassName;
        public string PropertyName;

        public override string ToString()
        {
            return ClassName + "." + PropertyName;
        }
    }
}
