/*
 * Builds a fixed lookup table from a DbgMsgType plus a sub-number to a FieldSet: a name and an
 * ordered list of Field entries that lay out a record one entry at a time. Each entry gives a
 * CppLogDataType, a count, a byte size, a running byte position, a FieldType role and optional
 * strings. The constructor fills the whole table in one pass. Nothing in this class adds or
 * removes entries afterwards, so the contents are fixed once construction ends. GetFieldSet is the
 * only read path: it returns the stored instance for a registered pair, or the default value for
 * any other pair, so callers need no setup beyond construction.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Each (DbgMsgType, sub-number) pair is registered once. Within each DbgMsgType the
    /// sub-numbers run from 0 upward with no gaps: 0 to 18 for dbgError, 0 to 10 for
    /// dbgTraceInterpolation, fewer for the other types. Any sub-number past the last one
    /// registered for its type finds nothing.
    /// </summary>
    public class FieldSetCollection : IFieldSetCollection
    {
        #region Data

        /// <summary>
        /// The auto-property initializer runs before the constructor body, so the dictionary
        /// already exists when the Add calls run. It is private and get-only, and the only code
        /// that changes its contents is the constructor below.
        /// </summary>
        private Dictionary<FieldSetKey, FieldSet> FieldSets { get; } =
            new Dictionary<FieldSetKey, FieldSet>();

        #endregion

        #region Methods

        /// <summary>
        /// TryGetValue is used instead of the indexer, so an unknown pair does not throw
        /// KeyNotFoundException. Instead, result keeps its default value (null if FieldSet is a
        /// class), and callers must be ready for that. Every call with an equal key returns the
        /// same stored instance, because nothing here makes a copy.
        /// </summary>
        public FieldSet GetFieldSet(FieldSetKey key)
        {
            FieldSet result;
            // The bool that TryGetValue returns is not checked, so the only sign of a miss is that
            // result still holds its default.
            FieldSets.TryGetValue(key, out result);
            return result;
        }

        #endregion

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already present. Registering the
        /// same (DbgMsgType, sub-number) pair twice therefore makes construction fail, so a new
        /// entry needs an unused sub-number. In every list below, the first entry sits at position
        /// 0 (the sixth argument). Each later position equals the previous entry's position plus
        /// its size (the fifth argument), so no list leaves a gap. Padding entries take up the
        /// space that keeps 8-byte values on multiples of 8.
        /// </summary>
        public FieldSetCollection()
        {
            // Every dbgError set starts with an entry named Error at position 0. Its FieldType
            // follows its CppLogDataType: t_KsError goes with Error, t_AoeError with AoeError,
            // t_CoeError with CoeError, t_EscError with EscError and t_FoeError with FoeError. Set
            // 0 holds that single 4-byte entry and nothing else.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 0u), new FieldSet("DbgMsgError0", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false)
            }));
            // Positions are traced as 0, then 0+4=4, 4+4=8 and 8+4=12. Port is a 2-byte USHORT, so
            // this layout ends at 14 with no trailing Padding entry. Throughout the constructor,
            // the entries given "X" as the fourth argument are exactly the ones given "0x" as the
            // eighth, as IndexGroup and IndexOffset are here.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 1u), new FieldSet("DbgMsgError1", new List<Field>
            {
                new Field("Error", CppLogDataType.t_AoeError, 1u, null, 4u, 0u, FieldType.AoeError, null, false),
                new Field("IndexGroup", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("IndexOffset", CppLogDataType.t_ULONG, 1u, "X", 4u, 8u, FieldType.Common, "0x", false),
                new Field("Port", CppLogDataType.t_USHORT, 1u, null, 2u, 12u, FieldType.Common, null, false)
            }));
            // Index is 2 bytes at 4 and SubIndex is 1 byte at 6, so the layout ends at 7. Here
            // SubIndex carries the "X"/"0x" pair, as in mailbox set 2. Scan-bus set 1 and
            // mailbox-transmit set 1 list SubIndex without it.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 2u), new FieldSet("DbgMsgError2", new List<Field>
            {
                new Field("Error", CppLogDataType.t_CoeError, 1u, null, 4u, 0u, FieldType.CoeError, null, false),
                new Field("Index", CppLogDataType.t_USHORT, 1u, "X", 2u, 4u, FieldType.Common, "0x", false),
                new Field("SubIndex", CppLogDataType.t_UCHAR, 1u, "X", 1u, 6u, FieldType.Common, "0x", false)
            }));
            // Data has a count of 64 t_CHAR and a size of 64. Across the table, the fifth argument
            // is always the count times the element's byte size: 1×4 for an int and 64×1 here. In
            // every set with a Data entry, the entry marked FieldType.DataLength comes directly
            // before it.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 3u), new FieldSet("DbgMsgError3", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("Command", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("Register", CppLogDataType.t_int, 1u, "X", 4u, 8u, FieldType.Common, "0x", false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 16u, FieldType.Data, null, false)
            }));
            // Alignment traced: Error takes 4 bytes at 0. Without the 4-byte Padding entry, Type
            // would sit at 4, Format at 8 and the 8-byte double Value at 12, which is not a
            // multiple of 8. With Padding, Type moves to 8, Format to 12 and Value to 16. Type and
            // Format carry FieldType.DataType and FieldType.Format, the pair that recurs in front
            // of a double Value in many sets.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 4u), new FieldSet("DbgMsgError4", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Padding, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 8u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 12u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // This set is set 4 plus ReferenceValue, another double at 16+8=24, so the layout ends
            // at 32. The shared leading entries are separate literals in each set, so a change to
            // them has to be repeated wherever they appear.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 5u), new FieldSet("DbgMsgError5", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Padding, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 8u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 12u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false),
                new Field("ReferenceValue", CppLogDataType.t_double, 1u, null, 8u, 24u, FieldType.Common, null, false)
            }));
            // Two type, format and value triples sit at 8, 12 and 16, then at 24, 28 and 32.
            // SecondValue lands on 32, a multiple of 8, without more Padding, because the two
            // 4-byte entries exactly fill 24 to 32. Unlike set 4, the type and format entries here
            // are FieldType.Common rather than DataType and Format.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 6u), new FieldSet("DbgMsgError6", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Padding, null, false),
                new Field("FirstType", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 8u, FieldType.Common, null,
                    false),
                new Field("FirstFormat", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 12u, FieldType.Common, null,
                    false),
                new Field("FirstValue", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false),
                new Field("SecondType", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 24u, FieldType.Common, null,
                    false),
                new Field("SecondFormat", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 28u, FieldType.Common, null,
                    false),
                new Field("SecondValue", CppLogDataType.t_double, 1u, null, 8u, 32u, FieldType.Common, null, false)
            }));
            // AxisIndex, a 4-byte int at 4, takes the slot that Padding holds in set 4, so Type,
            // Format and Value stay at 8, 12 and 16.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 7u), new FieldSet("DbgMsgError7", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("AxisIndex", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 8u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 12u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // This is the only set whose Error uses t_EscError with FieldType.EscError. The State
            // that follows at 4 is t_EthercatState, the same shape as set 10, which differs only
            // in using t_KsError.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 8u), new FieldSet("DbgMsgError8", new List<Field>
            {
                new Field("Error", CppLogDataType.t_EscError, 1u, null, 4u, 0u, FieldType.EscError, null, false),
                new Field("State", CppLogDataType.t_EthercatState, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            // Positions traced: Error at 0, NameLength at 4, then the 64-byte Name at 8, so
            // Password starts at 8+64=72. DetailsLength follows at 76, and the 32-byte Details
            // runs from 80 to 112. The set holds two length-and-content pairs, and each length
            // entry sits directly ahead of the text it sizes.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 9u), new FieldSet("DbgMsgError9", new List<Field>
            {
                new Field("Error", CppLogDataType.t_FoeError, 1u, null, 4u, 0u, FieldType.FoeError, null, false),
                new Field("NameLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.NameLength, null, false),
                new Field("Name", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Name, null, false),
                new Field("Password", CppLogDataType.t_ULONG, 1u, "X", 4u, 72u, FieldType.Common, "0x", false),
                new Field("DetailsLength", CppLogDataType.t_int, 1u, null, 4u, 76u, FieldType.DetailsLength, null,
                    false),
                new Field("Details", CppLogDataType.t_CHAR, 32u, null, 32u, 80u, FieldType.Details, null, false)
            }));
            // Field names and positions match set 8, and only the Error entry's CppLogDataType and
            // FieldType differ. The sub-number in the key, not the field names, tells the two
            // apart.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 10u), new FieldSet("DbgMsgError10", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("State", CppLogDataType.t_EthercatState, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            // State, a 4-byte t_EthercatState at 4, fills the slot that Padding holds in set 4.
            // The type, format and value triple then follows at 8, 12 and 16, and the layout ends
            // at 24.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 11u), new FieldSet("DbgMsgError11", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("State", CppLogDataType.t_EthercatState, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 8u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 12u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // The error is paired with a single t_AxisState. Set 16 makes the same pairing with
            // t_GroupState and set 13 with t_McControlMode, all at position 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 12u), new FieldSet("DbgMsgError12", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("State", CppLogDataType.t_AxisState, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 13u), new FieldSet("DbgMsgError13", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("Mode", CppLogDataType.t_McControlMode, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            // AxisIndex sits at 4 and IdentInGroup at 8, ending at 12. Set 15 appends a
            // t_AxisState at 12, and command set 5 lists the same three entries without the
            // leading Error, each shifted back by 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 14u), new FieldSet("DbgMsgError14", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("AxisIndex", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("IdentInGroup", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.Common, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 15u), new FieldSet("DbgMsgError15", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("AxisIndex", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("IdentInGroup", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.Common, null, false),
                new Field("State", CppLogDataType.t_AxisState, 1u, null, 4u, 12u, FieldType.Common, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 16u), new FieldSet("DbgMsgError16", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("State", CppLogDataType.t_GroupState, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            // The t_McCoordSystem value sits at 4 here. Command set 6 lists the same type alone at
            // 0, and interpolation sets 4 and 8 include it after their doubles.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 17u), new FieldSet("DbgMsgError17", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("CoordSystem", CppLogDataType.t_McCoordSystem, 1u, null, 4u, 4u, FieldType.Common, null,
                    false)
            }));
            // The t_McKinType value sits at 4 here. Command set 7 lists the same type alone at
            // position 0.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgError, 18u), new FieldSet("DbgMsgError18", new List<Field>
            {
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 0u, FieldType.Error, null, false),
                new Field("KinType", CppLogDataType.t_McKinType, 1u, null, 4u, 4u, FieldType.Common, null, false)
            }));
            // The list has capacity 0 and no entries, but the key is still registered. A lookup
            // returns a FieldSet with no fields rather than the default that an unregistered key
            // gives. The same holds for mailbox 0, config 0, synchronization 0, command 0, API 0
            // and interpolation 0.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 0u),
                new FieldSet("DbgMsgStatus0", new List<Field>(0)));
            // With no leading field, the triple sits at 0, 4 and 8, and the double is already on a
            // multiple of 8 without Padding. The same three entries at the same positions are
            // registered under scan-bus 3, mailbox 4, config 1, synchronization 2, command 1, API
            // 1 and interpolation 1. Each is its own literal, so a change to this shape must be
            // made in every one.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 1u), new FieldSet("DbgMsgStatus1", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // A single 4-byte t_EthercatState at 0 makes up the whole layout.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 2u), new FieldSet("DbgMsgStatus2", new List<Field>
            {
                new Field("State", CppLogDataType.t_EthercatState, 1u, null, 4u, 0u, FieldType.Common, null, false)
            }));
            // A single 4-byte t_AxisState at 0 makes up the whole layout.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 3u), new FieldSet("DbgMsgStatus3", new List<Field>
            {
                new Field("State", CppLogDataType.t_AxisState, 1u, null, 4u, 0u, FieldType.Common, null, false)
            }));
            // Command is at 0, the "X"-marked Register at 4, Padding at 8 and DataLength at 12, so
            // the 64-byte Data runs from 16 to 80. The asynchronous-transmit set 0 lists the same
            // Command and Register without Padding, so there DataLength is at 8 and Data starts at
            // 12.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 4u), new FieldSet("DbgMsgStatus4", new List<Field>
            {
                new Field("Command", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Register", CppLogDataType.t_int, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 16u, FieldType.Data, null, false)
            }));
            // A single 4-byte t_GroupState at 0 makes up the whole layout.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgStatus, 5u), new FieldSet("DbgMsgStatus5", new List<Field>
            {
                new Field("State", CppLogDataType.t_GroupState, 1u, null, 4u, 0u, FieldType.Common, null, false)
            }));
            // Four 4-byte ULONGs sit at 0, 4, 8 and 12, each with the "X"/"0x" pair. Found is
            // t_BOOL with size 4, not 1, at 16, and Alias is 2 bytes at 20, so the layout ends at
            // 22. Every t_BOOL entry in this table has size 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgScanBus, 0u), new FieldSet("DbgMsgScanBus0", new List<Field>
            {
                new Field("Vendor", CppLogDataType.t_ULONG, 1u, "X", 4u, 0u, FieldType.Common, "0x", false),
                new Field("Device", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("Revision", CppLogDataType.t_ULONG, 1u, "X", 4u, 8u, FieldType.Common, "0x", false),
                new Field("Serial", CppLogDataType.t_ULONG, 1u, "X", 4u, 12u, FieldType.Common, "0x", false),
                new Field("Found", CppLogDataType.t_BOOL, 1u, null, 4u, 16u, FieldType.Common, null, false),
                new Field("Alias", CppLogDataType.t_USHORT, 1u, null, 2u, 20u, FieldType.Common, null, false)
            }));
            // Index is 2 bytes at 0 and SubIndex 1 byte at 2. A 1-byte Padding at 3 brings
            // DataLength to 4, so Data runs from 8 to 72. Mailbox-transmit set 1 has the same
            // entries, and mailbox set 2 differs only in giving SubIndex the "X"/"0x" pair.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgScanBus, 1u), new FieldSet("DbgMsgScanBus1", new List<Field>
            {
                new Field("Index", CppLogDataType.t_USHORT, 1u, "X", 2u, 0u, FieldType.Common, "0x", false),
                new Field("SubIndex", CppLogDataType.t_UCHAR, 1u, null, 1u, 2u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_UCHAR, 1u, null, 1u, 3u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Data, null, false)
            }));
            // This shape matches status set 4, with Offset in place of Register. Padding at 8
            // again pushes DataLength to 12 and Data to 16.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgScanBus, 2u), new FieldSet("DbgMsgScanBus2", new List<Field>
            {
                new Field("Command", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Offset", CppLogDataType.t_int, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 16u, FieldType.Data, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgScanBus, 3u), new FieldSet("DbgMsgScanBus3", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // One Type and Format pair at 0 and 4 comes before two doubles: OldValue at 8, then
            // NewValue at 16, ending at 24.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgScanBus, 4u), new FieldSet("DbgMsgScanBus4", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("OldValue", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false),
                new Field("NewValue", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // Empty field list, registered so the lookup finds a FieldSet with no fields rather
            // than nothing.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 0u),
                new FieldSet("DbgMsgMailbox0", new List<Field>(0)));
            // Positions traced: IndexGroup at 0, IndexOffset at 4 and Code at 8, then the 2-byte
            // Port at 12. A 2-byte Padding at 14 brings DataLength to 16, and Data runs from 20 to
            // 84. Mailbox-transmit set 0 drops Code, so its Port moves to 8, Padding to 10,
            // DataLength to 12 and Data to 16.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 1u), new FieldSet("DbgMsgMailbox1", new List<Field>
            {
                new Field("IndexGroup", CppLogDataType.t_ULONG, 1u, "X", 4u, 0u, FieldType.Common, "0x", false),
                new Field("IndexOffset", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("Code", CppLogDataType.t_ULONG, 1u, "X", 4u, 8u, FieldType.Common, "0x", false),
                new Field("Port", CppLogDataType.t_USHORT, 1u, null, 2u, 12u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_USHORT, 1u, null, 2u, 14u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 16u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 20u, FieldType.Data, null, false)
            }));
            // Index is 2 bytes at 0, SubIndex 1 byte at 2 and Padding 1 byte at 3, so DataLength
            // lands on 4 and Data on 8. Here both Index and SubIndex carry the "X"/"0x" pair.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 2u), new FieldSet("DbgMsgMailbox2", new List<Field>
            {
                new Field("Index", CppLogDataType.t_USHORT, 1u, "X", 2u, 0u, FieldType.Common, "0x", false),
                new Field("SubIndex", CppLogDataType.t_UCHAR, 1u, "X", 1u, 2u, FieldType.Common, "0x", false),
                new Field("Padding", CppLogDataType.t_UCHAR, 1u, null, 1u, 3u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Data, null, false)
            }));
            // Password is an "X"-marked ULONG at 0 here, where dbgError set 9 puts it at 72.
            // NameLength at 4 sits directly ahead of the 64-byte Name at 8, so the layout ends at
            // 72.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 3u), new FieldSet("DbgMsgMailbox3", new List<Field>
            {
                new Field("Password", CppLogDataType.t_ULONG, 1u, "X", 4u, 0u, FieldType.Common, "0x", false),
                new Field("NameLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.NameLength, null, false),
                new Field("Name", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Name, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 4u), new FieldSet("DbgMsgMailbox4", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // The triple sits at 0, 4 and 8. DataLength follows at 16 and Data runs from 20 to 84.
            // This is the only set that combines a typed value with a data block.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 5u), new FieldSet("DbgMsgMailbox5", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 16u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 20u, FieldType.Data, null, false)
            }));
            // DriveNo at 0 and the "X"-marked ElementFlags at 1 are 1 byte each, and Idn is 2
            // bytes at 2. Together they fill exactly 4 bytes, so no Padding is listed before
            // DataLength at 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 6u), new FieldSet("DbgMsgMailbox6", new List<Field>
            {
                new Field("DriveNo", CppLogDataType.t_UCHAR, 1u, null, 1u, 0u, FieldType.Common, null, false),
                new Field("ElementFlags", CppLogDataType.t_UCHAR, 1u, "X", 1u, 1u, FieldType.Common, "0x", false),
                new Field("Idn", CppLogDataType.t_USHORT, 1u, null, 2u, 2u, FieldType.Common, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Data, null, false)
            }));
            // VendorId is a ULONG without the "X"/"0x" pair, unlike Vendor in scan-bus set 0. The
            // 2-byte VendorType at 4 plus a 2-byte Padding at 6 bring DataLength to 8, and Data
            // runs from 12 to 76.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgMailbox, 7u), new FieldSet("DbgMsgMailbox7", new List<Field>
            {
                new Field("VendorId", CppLogDataType.t_ULONG, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("VendorType", CppLogDataType.t_USHORT, 1u, null, 2u, 4u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_USHORT, 1u, null, 2u, 6u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 12u, FieldType.Data, null, false)
            }));
            // Empty field list, registered so the lookup finds a FieldSet with no fields.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgConfig, 0u), new FieldSet("DbgMsgConfig0", new List<Field>(0)));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgConfig, 1u), new FieldSet("DbgMsgConfig1", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // Value at 8 comes before OldValue at 16. Scan-bus set 4 lists its two doubles the
            // other way round, with OldValue first, so position, not name, fixes which double is
            // read from where.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgConfig, 2u), new FieldSet("DbgMsgConfig2", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false),
                new Field("OldValue", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // Empty field list, registered so the lookup finds a FieldSet with no fields.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgSynchronization, 0u),
                new FieldSet("DbgMsgSync0", new List<Field>(0)));
            // A single 8-byte t_ULONGLONG at 0 with the "X"/"0x" pair. It is the only 64-bit
            // integer in the table given that pair; the t_INT64 values in the user set have none.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgSynchronization, 1u), new FieldSet("DbgMsgSync1", new List<Field>
            {
                new Field("Value", CppLogDataType.t_ULONGLONG, 1u, "X", 8u, 0u, FieldType.Common, "0x", false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgSynchronization, 2u), new FieldSet("DbgMsgSync2", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // Empty field list, registered so the lookup finds a FieldSet with no fields.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 0u),
                new FieldSet("DbgMsgCommand0", new List<Field>(0)));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 1u), new FieldSet("DbgMsgCommand1", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));
            // Here Error, a t_KsError with FieldType.Error, comes last at 16, after the triple. An
            // Error entry sits at position 0 only in the dbgError sets.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 2u), new FieldSet("DbgMsgCommand2", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false),
                new Field("Error", CppLogDataType.t_KsError, 1u, null, 4u, 16u, FieldType.Error, null, false)
            }));
            // A single 4-byte int at 0, named ChildIndex, makes up the whole layout.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 3u), new FieldSet("DbgMsgCommand3", new List<Field>
            {
                new Field("ChildIndex", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false)
            }));
            // ChildIndex at 0 pushes Type and Format to 4 and 8. Padding therefore sits at 12,
            // after Format, rather than after the first entry as in dbgError set 4. Value still
            // starts at 16.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 4u), new FieldSet("DbgMsgCommand4", new List<Field>
            {
                new Field("ChildIndex", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 4u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 8u, FieldType.Format, null, false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.Padding, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
            }));
            // The same three entries as dbgError set 15 without its leading Error: AxisIndex at 0,
            // IdentInGroup at 4 and State at 8, ending at 12.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 5u), new FieldSet("DbgMsgCommand5", new List<Field>
            {
                new Field("AxisIndex", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("IdentInGroup", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Common, null, false),
                new Field("State", CppLogDataType.t_AxisState, 1u, null, 4u, 8u, FieldType.Common, null, false)
            }));
            // A single t_McCoordSystem at 0, the same type that dbgError set 17 places at 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 6u), new FieldSet("DbgMsgCommand6", new List<Field>
            {
                new Field("CoordSystem", CppLogDataType.t_McCoordSystem, 1u, null, 4u, 0u, FieldType.Common, null,
                    false)
            }));
            // A single t_McKinType at 0, the same type that dbgError set 18 places at 4.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgCommand, 7u), new FieldSet("DbgMsgCommand7", new List<Field>
            {
                new Field("KinType", CppLogDataType.t_McKinType, 1u, null, 4u, 0u, FieldType.Common, null, false)
            }));
            // Positions traced: IndexGroup at 0, IndexOffset at 4, the 2-byte Port at 8 and a
            // 2-byte Padding at 10. DataLength then sits at 12 and the 64-byte Data runs from 16
            // to 80.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceMbXmit, 0u), new FieldSet("DbgMsgMbXmit0", new List<Field>
            {
                new Field("IndexGroup", CppLogDataType.t_ULONG, 1u, "X", 4u, 0u, FieldType.Common, "0x", false),
                new Field("IndexOffset", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("Port", CppLogDataType.t_USHORT, 1u, null, 2u, 8u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_USHORT, 1u, null, 2u, 10u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 16u, FieldType.Data, null, false)
            }));
            // Index is 2 bytes at 0 and SubIndex 1 byte at 2, without the "X"/"0x" pair. Padding
            // at 3 puts DataLength on 4, and Data runs from 8 to 72.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceMbXmit, 1u), new FieldSet("DbgMsgMbXmit1", new List<Field>
            {
                new Field("Index", CppLogDataType.t_USHORT, 1u, "X", 2u, 0u, FieldType.Common, "0x", false),
                new Field("SubIndex", CppLogDataType.t_UCHAR, 1u, null, 1u, 2u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_UCHAR, 1u, null, 1u, 3u, FieldType.Padding, null, false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 8u, FieldType.Data, null, false)
            }));
            // The smallest shape in the table: DataLength at 0 and a 64-byte Data at 4, ending at
            // 68. The mailbox-receive set, asynchronous-transmit set 1, asynchronous-receive set 1
            // and both dbgTraceDc sets use the same two entries.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceMbXmit, 2u), new FieldSet("DbgMsgMbXmit2", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceMbRcv, 0u), new FieldSet("DbgMsgMbRcv0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            // Command at 0 and the "X"-marked Register at 4 are followed directly by DataLength at
            // 8, with no Padding, so Data runs from 12 to 76.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceAcyXmit, 0u), new FieldSet("DbgMsgAsyncXmit0", new List<Field>
            {
                new Field("Command", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Register", CppLogDataType.t_int, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 8u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 12u, FieldType.Data, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceAcyXmit, 1u), new FieldSet("DbgMsgAsyncXmit1", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            // HasVData, VData and VMask are the only entries in the whole table whose last
            // argument is true. HasVData is a 4-byte t_BOOL at 8, VData at 12 and VMask at 16.
            // DataLength then sits at 20 and Data runs from 24 to 88.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceAcyRcv, 0u), new FieldSet("DbgMsgAsyncRcv0", new List<Field>
            {
                new Field("Command", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Register", CppLogDataType.t_int, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                new Field("HasVData", CppLogDataType.t_BOOL, 1u, null, 4u, 8u, FieldType.Common, null, true),
                new Field("VData", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.Common, null, true),
                new Field("VMask", CppLogDataType.t_int, 1u, null, 4u, 16u, FieldType.Common, null, true),
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 20u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 24u, FieldType.Data, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceAcyRcv, 1u), new FieldSet("DbgMsgAsyncRcv1", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            // Data here has a count and size of 120 instead of 64, so the layout ends at
            // 4+120=124. The FieldSet names do not follow the DbgMsgType member names:
            // DbgMsgSyncXmit0 is stored under dbgTraceCyXmit, and DbgMsgAsyncXmit0 under
            // dbgTraceAcyXmit. Look sets up by key, not by name.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceCyXmit, 0u), new FieldSet("DbgMsgSyncXmit0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // Same two entries with a 120-byte Data, stored under dbgTraceWr.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceWr, 0u), new FieldSet("DbgMsgSyncWr0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // Same two entries with a 120-byte Data, stored under dbgTraceRwXmit.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceRwXmit, 0u), new FieldSet("DbgMsgSyncRwXmit0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // Same two entries with a 120-byte Data, stored under dbgTraceCyRcv.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceCyRcv, 0u), new FieldSet("DbgMsgSyncRcv0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // Same two entries with a 120-byte Data, stored under dbgTraceRd.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceRd, 0u), new FieldSet("DbgMsgSyncRd0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // Same two entries with a 120-byte Data, stored under dbgTraceRwRcv. This is the last
            // of the six 120-byte sets.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceRwRcv, 0u), new FieldSet("DbgMsgSyncRwRcv0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 120u, null, 120u, 4u, FieldType.Data, null, false)
            }));
            // The dbgTraceDc sets return to a 64-byte Data at 4, so their layout ends at 68.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceDcXmit, 0u), new FieldSet("DbgMsgDcXmit0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceDcRecv, 0u), new FieldSet("DbgMsgDcRcv0", new List<Field>
            {
                new Field("DataLength", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.DataLength, null, false),
                new Field("Data", CppLogDataType.t_CHAR, 64u, null, 64u, 4u, FieldType.Data, null, false)
            }));
            // This Error is a plain t_int with FieldType.Common, unlike the dbgError sets, whose
            // Error entries use an error CppLogDataType and an error FieldType. The name Error
            // alone does not decide the role an entry gets.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceSynchronization, 0u),
                new FieldSet("DbgMsgSynchronization0", new List<Field>
                {
                    new Field("Error", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false)
                }));
            // SlaveTime and MasterTime are 4-byte ULONGs at 4 and 8, both with the "X"/"0x" pair,
            // so the layout ends at 12.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceSynchronization, 1u),
                new FieldSet("DbgMsgSynchronization1", new List<Field>
                {
                    new Field("Error", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                    new Field("SlaveTime", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                    new Field("MasterTime", CppLogDataType.t_ULONG, 1u, "X", 4u, 8u, FieldType.Common, "0x", false)
                }));
            // Alignment traced: after MasterTime, the next free position is 12, which is not a
            // multiple of 8. The 4-byte Padding at 12 moves the double Ratio to 16, so the layout
            // ends at 24.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceSynchronization, 2u),
                new FieldSet("DbgMsgSynchronization2", new List<Field>
                {
                    new Field("Error", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                    new Field("SlaveTime", CppLogDataType.t_ULONG, 1u, "X", 4u, 4u, FieldType.Common, "0x", false),
                    new Field("MasterTime", CppLogDataType.t_ULONG, 1u, "X", 4u, 8u, FieldType.Common, "0x", false),
                    new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 12u, FieldType.Padding, null, false),
                    new Field("Ratio", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false)
                }));
            // Empty field list, registered so the lookup finds a FieldSet with no fields.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceApi, 0u), new FieldSet("DbgMsgApi0", new List<Field>(0)));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceApi, 1u), new FieldSet("DbgMsgApi1", new List<Field>
            {
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u, FieldType.Format, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false)
            }));

            // HasValue at 0 and HasOldValue at 12 are 4-byte t_BOOL entries. They fill the slots
            // around Type at 4 and Format at 8, so Value lands on 16 and OldValue on 24 with no
            // Padding entry. One Type and Format pair comes before both doubles, and the layout
            // ends at 32.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTracePid, 0u), new FieldSet("DbgMsgPid0", new List<Field>
            {
                new Field("HasValue", CppLogDataType.t_BOOL, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 4u, FieldType.DataType, null, false),
                new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 8u, FieldType.Format, null, false),
                new Field("HasOldValue", CppLogDataType.t_BOOL, 1u, null, 4u, 12u, FieldType.Common, null, false),
                new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false),
                new Field("OldValue", CppLogDataType.t_double, 1u, null, 8u, 24u, FieldType.Common, null, false)
            }));
            // Status at 0 plus Padding at 4 put the first double on 8. Ten doubles then follow in
            // steps of 8, from Position at 8 to PreviousValue at 80, ending at 88. The Error here
            // is a t_double with FieldType.Common.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTracePid, 1u), new FieldSet("DbgMsgPid1", new List<Field>
            {
                new Field("Status", CppLogDataType.t_int, 1u, null, 4u, 0u, FieldType.Common, null, false),
                new Field("Padding", CppLogDataType.t_int, 1u, null, 4u, 4u, FieldType.Padding, null, false),
                new Field("Position", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common, null, false),
                new Field("Error", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common, null, false),
                new Field("Target", CppLogDataType.t_double, 1u, null, 8u, 24u, FieldType.Common, null, false),
                new Field("Proportional", CppLogDataType.t_double, 1u, null, 8u, 32u, FieldType.Common, null, false),
                new Field("Integral", CppLogDataType.t_double, 1u, null, 8u, 40u, FieldType.Common, null, false),
                new Field("Derivative", CppLogDataType.t_double, 1u, null, 8u, 48u, FieldType.Common, null, false),
                new Field("VelocityFeed", CppLogDataType.t_double, 1u, null, 8u, 56u, FieldType.Common, null, false),
                new Field("AccelerationFeed", CppLogDataType.t_double, 1u, null, 8u, 64u, FieldType.Common, null,
                    false),
                new Field("JerkFeed", CppLogDataType.t_double, 1u, null, 8u, 72u, FieldType.Common, null, false),
                new Field("PreviousValue", CppLogDataType.t_double, 1u, null, 8u, 80u, FieldType.Common, null, false)
            }));

            // Empty field list, registered so the lookup finds a FieldSet with no fields.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 0u),
                new FieldSet("DbgMsgInterpolation0", new List<Field>(0)));
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 1u),
                new FieldSet("DbgMsgInterpolation1", new List<Field>
                {
                    new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u,
                        FieldType.DataType, null, false),
                    new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u,
                        FieldType.Format, null, false),
                    new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common,
                        null, false)
                }));
            // Same four entries as config set 2: Type at 0, Format at 4, Value at 8, then OldValue
            // at 16.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 2u),
                new FieldSet("DbgMsgInterpolation2", new List<Field>
                {
                    new Field("Type", CppLogDataType.t_KsLogDataType, 1u, null, 4u, 0u,
                        FieldType.DataType, null, false),
                    new Field("Format", CppLogDataType.t_KsPrintFormat, 1u, null, 4u, 4u,
                        FieldType.Format, null, false),
                    new Field("Value", CppLogDataType.t_double, 1u, null, 8u, 8u, FieldType.Common,
                        null, false),
                    new Field("OldValue", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false)
                }));

            // From sub-number 3 on, the FieldSet names carry a longer suffix ending in the
            // sub-number. Five doubles sit at 0 to 32 and the int named Internal at 40. No Padding
            // follows it, so the listed layout stops at 44.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 3u),
                new FieldSet("DbgMsgIntp_SingleAxis_Motion_3", new List<Field>
                {
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("InterpolationAcceleration", CppLogDataType.t_double, 1u, null, 8u,
                        24u, FieldType.Common, null, false),
                    new Field("InterpolationDeceleration", CppLogDataType.t_double, 1u, null, 8u,
                        32u, FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 40u, FieldType.Common,
                        null, false)
                }));
            // Positions traced: six position doubles at 0, 8, 16, 24, 32 and 40, then three more
            // doubles at 48, 56 and 64. CoordinateSystem at 72 and Internal at 76 are both 4
            // bytes, so they need no Padding and the layout ends at 80.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 4u),
                new FieldSet("DbgMsgIntp_Group_VectorControl_4", new List<Field>
                {
                    new Field("FirstActualPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("FirstInterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("SecondActualPosition", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("SecondInterpolationPosition", CppLogDataType.t_double, 1u, null, 8u,
                        24u, FieldType.Common, null, false),
                    new Field("ThirdActualPosition", CppLogDataType.t_double, 1u, null, 8u, 32u,
                        FieldType.Common, null, false),
                    new Field("ThirdInterpolationPosition", CppLogDataType.t_double, 1u, null, 8u,
                        40u, FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u,
                        48u, FieldType.Common, null, false),
                    new Field("InterpolationAcceleration", CppLogDataType.t_double, 1u, null,
                        8u, 56u, FieldType.Common, null, false),
                    new Field("InterpolationDeceleration", CppLogDataType.t_double, 1u, null,
                        8u, 64u, FieldType.Common, null, false),
                    new Field("CoordinateSystem", CppLogDataType.t_McCoordSystem, 1u, null, 4u, 72u,
                        FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 76u, FieldType.Common,
                        null, false)
                }));
            // Four doubles sit at 0, 8, 16 and 24, and Internal at 32, so the layout ends at 36.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 5u),
                new FieldSet("DbgMsgIntp_Estimate_5", new List<Field>
                {
                    new Field("RemainingDistance", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("CurrentVelocity", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("CurrentAcceleration", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("CurrentDeceleration", CppLogDataType.t_double, 1u, null, 8u, 24u,
                        FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 32u, FieldType.Common,
                        null, false)
                }));
            // Three doubles sit at 0, 8 and 16, and Internal at 24, so the layout ends at 28.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 6u),
                new FieldSet("DbgMsgIntp_Synchronization_Cam_6", new List<Field>
                {
                    new Field("MasterPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 24u, FieldType.Common,
                        null, false)
                }));
            // Sets 7 and 9 have identical entry lists, with the same names, types and positions;
            // only the sub-number and the set name differ. Seven doubles run from 0 to 48, and
            // Internal sits at 56.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 7u),
                new FieldSet("DbgMsgIntp_Synchronization_GearInPos1_7", new List<Field>
                {
                    new Field("MasterPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("MasterVelocity", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 24u,
                        FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u, 32u,
                        FieldType.Common, null, false),
                    new Field("InterpolationAcceleration", CppLogDataType.t_double, 1u, null, 8u,
                        40u, FieldType.Common, null, false),
                    new Field("InterpolationDeceleration", CppLogDataType.t_double, 1u, null, 8u,
                        48u, FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 56u, FieldType.Common,
                        null, false)
                }));
            // This set is set 3 with CoordinateSystem inserted at 40, which moves Internal from 40
            // to 44 and ends the layout at 48.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 8u),
                new FieldSet("DbgMsgIntp_Group_AxisControl_8", new List<Field>
                {
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("InterpolationAcceleration", CppLogDataType.t_double, 1u, null,
                        8u, 24u, FieldType.Common, null, false),
                    new Field("InterpolationDeceleration", CppLogDataType.t_double, 1u, null,
                        8u, 32u, FieldType.Common, null, false),
                    new Field("CoordinateSystem", CppLogDataType.t_McCoordSystem, 1u, null, 4u, 40u,
                        FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 44u, FieldType.Common,
                        null, false)
                }));
            // Same entries and positions as set 7, so a change to one of these two lists has to be
            // made in the other if they are to stay alike.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 9u),
                new FieldSet("DbgMsgIntp_Synchronization_Gear_9", new List<Field>
                {
                    new Field("MasterPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("MasterVelocity", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 24u,
                        FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u, 32u,
                        FieldType.Common, null, false),
                    new Field("InterpolationAcceleration", CppLogDataType.t_double, 1u, null, 8u,
                        40u, FieldType.Common, null, false),
                    new Field("InterpolationDeceleration", CppLogDataType.t_double, 1u, null, 8u,
                        48u, FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 56u, FieldType.Common,
                        null, false)
                }));
            // Compared with sets 7 and 9, the acceleration and deceleration doubles are dropped,
            // so Internal moves from 56 to 40 and the layout ends at 44.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgTraceInterpolation, 10u),
                new FieldSet("DbgMsgIntp_Synchronization_GearInPos0_10", new List<Field>
                {
                    new Field("MasterPosition", CppLogDataType.t_double, 1u, null, 8u, 0u,
                        FieldType.Common, null, false),
                    new Field("MasterVelocity", CppLogDataType.t_double, 1u, null, 8u, 8u,
                        FieldType.Common, null, false),
                    new Field("ActualPosition", CppLogDataType.t_double, 1u, null, 8u, 16u,
                        FieldType.Common, null, false),
                    new Field("InterpolationPosition", CppLogDataType.t_double, 1u, null, 8u, 24u,
                        FieldType.Common, null, false),
                    new Field("InterpolationVelocity", CppLogDataType.t_double, 1u, null, 8u, 32u,
                        FieldType.Common, null, false),
                    new Field("Internal", CppLogDataType.t_int, 1u, null, 4u, 40u, FieldType.Common,
                        null, false)
                }));

            // Value0 and Value1 are 8-byte t_INT64 entries at 0 and 8. Value2 and Value3 are
            // doubles at 16 and 24. AppendValues is a 4-byte t_BOOL at 32, so the layout ends at
            // 36 with no trailing Padding.
            FieldSets.Add(new FieldSetKey(DbgMsgType.dbgUser, 0u), new FieldSet("DbgMsgUser0", new List<Field>
            {
                new Field("Value0", CppLogDataType.t_INT64, 1u, null, 8u, 0u, FieldType.Common,
                    null, false),
                new Field("Value1", CppLogDataType.t_INT64, 1u, null, 8u, 8u, FieldType.Common,
                    null, false),
                new Field("Value2", CppLogDataType.t_double, 1u, null, 8u, 16u, FieldType.Common,
                    null, false),
                new Field("Value3", CppLogDataType.t_double, 1u, null, 8u, 24u, FieldType.Common,
                    null, false),
                new Field("AppendValues", CppLogDataType.t_BOOL, 1u, null, 4u, 32u,
                    FieldType.Common, null, false)
            }));
        }
    }
}
