/*
 * Maps a combination of message type, format number and log source to a composite format string
 * whose numbered placeholders are filled from a caller's argument list. The static constructor
 * fills the dictionary once, before the first use of the class. After that, GetTemplate only reads
 * from it. No template uses {0}, and the highest index used is {9}, so formatting with
 * String.Format needs an argument array long enough for the highest index in the chosen template.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.Log
{
    using RennoLix.KINGSTAR.AnalysisConsole;

    internal static class LogMessageTable
    {
        /// <summary>
        /// Keyed by StdEntryTemplateKey, so a lookup hits only when the caller's key compares equal
        /// to one built by Get under that type's equality. No shown code changes the table after
        /// the static constructor.
        /// </summary>
        private static readonly Dictionary<StdEntryTemplateKey, string> Table =
            new Dictionary<StdEntryTemplateKey, string>();

        /// <summary>
        /// Returns null for any combination that was never registered. For example, dbgStatus with
        /// format 4 has no entry, because status formats skip from 3 to 5. Likewise dbgError format
        /// 1 exists only for logSlave, so the same pair with logAxis yields null.
        /// </summary>
        public static string GetTemplate(StdEntryTemplateKey key)
        {
            string value;

            // The boolean result is ignored on purpose. On a miss, TryGetValue leaves value at its
            // default of null, which is exactly what the method returns.
            Table.TryGetValue(key, out value);

            return value;
        }

        /// <summary>
        /// Runs once, before GetTemplate first touches Table. Dictionary.Add throws on a duplicate
        /// key, so two registrations that produce equal keys would make the type initializer fail,
        /// and every later use of the class would fail with it.
        /// </summary>
        static LogMessageTable()
        {
            // Format 0 errors print slot 2 before slot 1, and the same text is repeated for all
            // six sources that can report it.
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logEthercat), "{2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logAxis), "{2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logGroup), "{2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logSlave), "{2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logModule), "{2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 0, KsLogSource.logCam), "{2}, {1}");

            // Format 1 (AoE) is registered only for slaves and reads slots 1 through 5, showing
            // slot 5 first.
            Table.Add(Get(DbgMsgType.dbgError, 1, KsLogSource.logSlave), "AoE Error on Port {5}, Group {3}, Offset {4}: Error {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 2, KsLogSource.logAxis), "CoE Error on Object {3}:{4}, Error {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 2, KsLogSource.logSlave), "CoE Error on Object {3}:{4}, Error {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 2, KsLogSource.logModule), "CoE Error on Object {3}:{4}, Error {2}, {1}");
            // The double space before "Register" is part of the template and appears in the output
            // as written.
            Table.Add(Get(DbgMsgType.dbgError, 3, KsLogSource.logSlave), "Async Error on Command {3}  Register {4}, Error {2}, {1}, Data: {6}");

            // Formats 4, 5 and 6 extend the format 0 text with slot 6, then 6 and 7, then 6 and 9.
            // Format 6 skips slots 7 and 8.
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logEthercat), "{2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logAxis), "{2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logGroup), "{2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logSlave), "{2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logModule), "{2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 4, KsLogSource.logCam), "{2}, {1}: {6}");

            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logEthercat), "{2}, {1}: {6}/{7}");
            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logAxis), "{2}, {1}: {6}/{7}");
            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logGroup), "{2}, {1}: {6}/{7}");
            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logSlave), "{2}, {1}: {6}/{7}");
            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logModule), "{2}, {1}: {6}/{7}");
            Table.Add(Get(DbgMsgType.dbgError, 5, KsLogSource.logCam), "{2}, {1}: {6}/{7}");

            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logEthercat), "{2}, {1}: {6}, {9}");
            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logAxis), "{2}, {1}: {6}, {9}");
            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logGroup), "{2}, {1}: {6}, {9}");
            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logSlave), "{2}, {1}: {6}, {9}");
            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logModule), "{2}, {1}: {6}, {9}");
            Table.Add(Get(DbgMsgType.dbgError, 6, KsLogSource.logCam), "{2}, {1}: {6}, {9}");

            Table.Add(Get(DbgMsgType.dbgError, 7, KsLogSource.logGroup), "Axis {3}: {2}, {1}: {6}");

            // Format 8 never uses slot 1, unlike most error templates.
            Table.Add(Get(DbgMsgType.dbgError, 8, KsLogSource.logSlave), "ESC Alarm {2}, Processing state {3}");

            // Format 9 reads slots 3, 4, 5 and 7 only, so slots 1, 2 and 6 are ignored for this
            // group message.
            Table.Add(Get(DbgMsgType.dbgError, 9, KsLogSource.logGroup), "FoE error {3}: File {4}, Password {5}, Details: {7}");

            // Formats 10 and 11 differ only by the trailing slot 6, and both exist for logEthercat
            // and logSlave only.
            Table.Add(Get(DbgMsgType.dbgError, 10, KsLogSource.logEthercat), "State {3} request failure: {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 10, KsLogSource.logSlave), "State {3} request failure: {2}, {1}");

            Table.Add(Get(DbgMsgType.dbgError, 11, KsLogSource.logEthercat), "State {3} request failure: {2}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgError, 11, KsLogSource.logSlave), "State {3} request failure: {2}, {1}: {6}");

            // Formats 12 and 13 share one text for axes, and formats 16 to 18 share the same text
            // for groups.
            Table.Add(Get(DbgMsgType.dbgError, 12, KsLogSource.logAxis), "{2}: {3}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 13, KsLogSource.logAxis), "{2}: {3}, {1}");
            // Format 15 is format 14 plus a trailing slot 5.
            Table.Add(Get(DbgMsgType.dbgError, 14, KsLogSource.logGroup), "{2}: {1}, axis {3}(index in group: {4})");
            Table.Add(Get(DbgMsgType.dbgError, 15, KsLogSource.logGroup), "{2}: {1}, axis {3}(index in group: {4}): {5}");
            Table.Add(Get(DbgMsgType.dbgError, 16, KsLogSource.logGroup), "{2}: {3}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 17, KsLogSource.logGroup), "{2}: {3}, {1}");
            Table.Add(Get(DbgMsgType.dbgError, 18, KsLogSource.logGroup), "{2}: {3}, {1}");

            // Status format 0 shows only slot 1. Format 1 adds slot 4 after a colon.
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logEthercat), "{1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logAxis), "{1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logGroup), "{1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logSlave), "{1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logModule), "{1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 0, KsLogSource.logCam), "{1}");

            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logEthercat), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logAxis), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logGroup), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logSlave), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logModule), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgStatus, 1, KsLogSource.logCam), "{1}: {4}");

            // Status formats beyond 1 are sparse and tied to one or two sources each: 2 for
            // EtherCAT and slave, 3 for axis, 5 for group, and no 4.
            Table.Add(Get(DbgMsgType.dbgStatus, 2, KsLogSource.logEthercat), "State: {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 2, KsLogSource.logSlave), "State: {2}, {1}");
            Table.Add(Get(DbgMsgType.dbgStatus, 3, KsLogSource.logAxis), "{1}: {2}");
            Table.Add(Get(DbgMsgType.dbgStatus, 5, KsLogSource.logGroup), "{1}: {2}");

            // Placeholders need not appear in index order: slot 7 is printed before slot 6 here,
            // and slot 1 comes last.
            Table.Add(Get(DbgMsgType.dbgScanBus, 0, KsLogSource.logSlave), "Vendor {2}, Device {3}, Rev {4}, Serial {5}, Alias {7}: Found {6}, {1}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 1, KsLogSource.logSlave), "CoE Init Command: Object {2}:{3}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 2, KsLogSource.logSlave), "Init Command: Command {2} Offset {3}, {1}: {6}");

            Table.Add(Get(DbgMsgType.dbgScanBus, 3, KsLogSource.logEthercat), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 3, KsLogSource.logSlave), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 3, KsLogSource.logAxis), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 3, KsLogSource.logModule), "{1}: {4}");

            // Scan-bus format 4 puts the old value in slot 4 and the new one in slot 5. Config
            // format 2 below uses the opposite order.
            Table.Add(Get(DbgMsgType.dbgScanBus, 4, KsLogSource.logEthercat), "{1}: Old {4}, New {5}");
            Table.Add(Get(DbgMsgType.dbgScanBus, 4, KsLogSource.logSlave), "{1}: Old {4}, New {5}");

            // Config templates are registered for five sources and have no logGroup entries.
            Table.Add(Get(DbgMsgType.dbgConfig, 0, KsLogSource.logEthercat), "{1}");
            Table.Add(Get(DbgMsgType.dbgConfig, 0, KsLogSource.logAxis), "{1}");
            Table.Add(Get(DbgMsgType.dbgConfig, 0, KsLogSource.logSlave), "{1}");
            Table.Add(Get(DbgMsgType.dbgConfig, 0, KsLogSource.logModule), "{1}");
            Table.Add(Get(DbgMsgType.dbgConfig, 0, KsLogSource.logCam), "{1}");

            Table.Add(Get(DbgMsgType.dbgConfig, 1, KsLogSource.logEthercat), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgConfig, 1, KsLogSource.logAxis), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgConfig, 1, KsLogSource.logSlave), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgConfig, 1, KsLogSource.logModule), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgConfig, 1, KsLogSource.logCam), "{1}, {4}");

            // Here slot 4 is labelled New and slot 5 Old, the reverse of scan-bus format 4.
            Table.Add(Get(DbgMsgType.dbgConfig, 2, KsLogSource.logEthercat), "{1}, New {4} Old {5}");
            Table.Add(Get(DbgMsgType.dbgConfig, 2, KsLogSource.logAxis), "{1}, New {4} Old {5}");
            Table.Add(Get(DbgMsgType.dbgConfig, 2, KsLogSource.logSlave), "{1}, New {4} Old {5}");
            Table.Add(Get(DbgMsgType.dbgConfig, 2, KsLogSource.logModule), "{1}, New {4} Old {5}");
            Table.Add(Get(DbgMsgType.dbgConfig, 2, KsLogSource.logCam), "{1}, New {4} Old {5}");

            // Mailbox templates have no logGroup or logCam entries. Formats 1, 3, 6 and 7 exist
            // only for logSlave.
            Table.Add(Get(DbgMsgType.dbgMailbox, 0, KsLogSource.logEthercat), "{1}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 0, KsLogSource.logAxis), "{1}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 0, KsLogSource.logSlave), "{1}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 0, KsLogSource.logModule), "{1}");

            // The port comes from slot 5 and is printed first, and slot 8 ends the line. Slots 6
            // and 7 are not used.
            Table.Add(Get(DbgMsgType.dbgMailbox, 1, KsLogSource.logSlave), "AoE: Port {5} Group {2} Offset {3} Code {4}, {1}: {8}");

            Table.Add(Get(DbgMsgType.dbgMailbox, 2, KsLogSource.logAxis), "CoE: Object {2}:{3}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 2, KsLogSource.logSlave), "CoE: Object {2}:{3}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 2, KsLogSource.logModule), "CoE: Object {2}:{3}, {1}: {6}");

            // Mailbox FoE takes the file from slot 4 and the password from slot 2. Error format 9
            // instead uses slot 4 for the file and slot 5 for the password.
            Table.Add(Get(DbgMsgType.dbgMailbox, 3, KsLogSource.logSlave), "FoE: File {4} Password {2}, {1}");

            Table.Add(Get(DbgMsgType.dbgMailbox, 4, KsLogSource.logEthercat), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 4, KsLogSource.logAxis), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 4, KsLogSource.logSlave), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 4, KsLogSource.logModule), "{1}, {4}");

            // Format 5 is format 4 with slot 6 appended as data.
            Table.Add(Get(DbgMsgType.dbgMailbox, 5, KsLogSource.logEthercat), "{1}, {4}, Data: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 5, KsLogSource.logAxis), "{1}, {4}, Data: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 5, KsLogSource.logSlave), "{1}, {4}, Data: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 5, KsLogSource.logModule), "{1}, {4}, Data: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 6, KsLogSource.logSlave), "SoE: Drive {2}, Flags {3}, Idn {4}, {1}: {6}");
            Table.Add(Get(DbgMsgType.dbgMailbox, 7, KsLogSource.logSlave), "VoE: Id {2} Type {3}, {1}: {6}");

            // Synchronization formats 0 to 2 are registered for logEthercat and logSlave only, and
            // each adds one slot to format 0.
            Table.Add(Get(DbgMsgType.dbgSynchronization, 0, KsLogSource.logEthercat), "{1}");
            Table.Add(Get(DbgMsgType.dbgSynchronization, 0, KsLogSource.logSlave), "{1}");

            Table.Add(Get(DbgMsgType.dbgSynchronization, 1, KsLogSource.logEthercat), "{1}, Timestamp {2}");
            Table.Add(Get(DbgMsgType.dbgSynchronization, 1, KsLogSource.logSlave), "{1}, Timestamp {2}");

            Table.Add(Get(DbgMsgType.dbgSynchronization, 2, KsLogSource.logEthercat), "{1}, {4}");
            Table.Add(Get(DbgMsgType.dbgSynchronization, 2, KsLogSource.logSlave), "{1}, {4}");

            // Command templates exist only for axis and group sources. Formats 3 to 7 are
            // group-only.
            Table.Add(Get(DbgMsgType.dbgCommand, 0, KsLogSource.logAxis), "{1}");
            Table.Add(Get(DbgMsgType.dbgCommand, 0, KsLogSource.logGroup), "{1}");

            Table.Add(Get(DbgMsgType.dbgCommand, 1, KsLogSource.logAxis), "{1}: {4}");
            Table.Add(Get(DbgMsgType.dbgCommand, 1, KsLogSource.logGroup), "{1}: {4}");

            // Slot 5 is printed before slot 4, labelled as the error.
            Table.Add(Get(DbgMsgType.dbgCommand, 2, KsLogSource.logAxis), "{1} Error {5}: {4}");
            Table.Add(Get(DbgMsgType.dbgCommand, 2, KsLogSource.logGroup), "{1} Error {5}: {4}");

            Table.Add(Get(DbgMsgType.dbgCommand, 3, KsLogSource.logGroup), "{1} {2}");
            Table.Add(Get(DbgMsgType.dbgCommand, 4, KsLogSource.logGroup), "{1} {2}: {6}");
            // Format 5 builds on format 3 by adding slot 3 in parentheses and slot 4 after a
            // colon.
            Table.Add(Get(DbgMsgType.dbgCommand, 5, KsLogSource.logGroup), "{1} {2}({3}): {4}");

            Table.Add(Get(DbgMsgType.dbgCommand, 6, KsLogSource.logGroup), "{1}: {2}");
            Table.Add(Get(DbgMsgType.dbgCommand, 7, KsLogSource.logGroup), "{1}: {2}");
        }

        /// <summary>
        /// Builds a new key on each call so each registration fits on one line. GetTemplate relies
        /// on key equality to match these entries, not on reference identity.
        /// </summary>
        private static StdEntryTemplateKey Get(DbgMsgType type, int format, KsLogSource source)
        {
            return new StdEntryTemplateKey(type, format, source);
        }
    }
}
