/*
 * Runs the affinity-mask validation once and reports each error, then each warning, both to the
 * console and as a note on the message bus with a matching icon. When both lists are empty it
 * reports "No errors found" and exits with 0. Otherwise it exits with -1. Each note is marshalled
 * into unmanaged memory for the bus call and freed afterwards.
 */
using System;
using System.Runtime.InteropServices;
using RTX64MessageBusManaged;

namespace ValidateRtx64Subsystem
{
    class Program
    {
        static int Main(string[] args)
        {
            Validate.ValidateAffinityMask(out var errors, out var warnings);
            foreach (var s in errors)
            {
                SendToMessageBus(s, (int)RTMB_NOTE_ICON.RTMB_NOTE_ICON_ERROR);
                Console.WriteLine(s);

            }
            foreach (var s in warnings) 
            {
                SendToMessageBus(s, (int)RTMB_NOTE_ICON.RTMB_NOTE_ICON_WARNING);
                Console.WriteLine(s);
            }
            // The exit code is 0 only when there are no errors and no warnings. A run with only
            // warnings still returns -1.
            if (errors.Count + warnings.Count == 0)
            { 
                SendToMessageBus("No errors found", (int)RTMB_NOTE_ICON.RTMB_NOTE_ICON_INFORMATION);
                Console.WriteLine("No errors found");
                return 0;
            }
            else
            {
                return -1;
            }
        }

        static void SendToMessageBus(string msg, int iconType)
        {
            NotifyMessage notifyMsg = new NotifyMessage
            {
                Title = "ValidateRtx64Subsystem",
                Body = msg,
                IconType = iconType
            };

            // Marshal the struct into unmanaged memory
            int msgSize = Marshal.SizeOf(notifyMsg);
            // Unmanaged memory sized to the marshalled struct, which RtmbSend receives by pointer
            // together with that size and which is released once the call returns.
            IntPtr msgPtr = Marshal.AllocHGlobal(msgSize);
            Marshal.StructureToPtr(notifyMsg, msgPtr, fDeleteOld: true);

            ulong context = 100000; // LOCAL_COMPUTER_CONTEXT

            // Send message
            MessageBusAPIs.RtmbSend(
                context,
                RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SHOW_NOTE,
                (ulong)msgSize,
                msgPtr,
                fCopy: true
            );

            // Cleanup
            Marshal.FreeHGlobal(msgPtr);
        }
    }
}
