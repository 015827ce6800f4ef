using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// This class is used for tracking the state of the parsing of a specific FieldSet.
    /// FieldSet parsing is different for each log group.  For example, LogGroupDebugger has
    /// fields that are quite different from the fields found in LogGroupMotion_Core
    ///
    /// However, the parsing logic is always the same.
    /// </summary>
    public class FieldSetParsingState
    {
        /// <summary>
        /// Some logs, such as LogGroupTrajectory.TrajectoryPoint, have different
        /// types for different entries.  This field tracks the type of the current
        /// entry.
        /// </summary>
        public KsLogDataType? CurrentLogDataType { get; set; }

        /// <summary>
        /// Some logs have a value that stores the format to be used.
        /// Special fields will set this property.
        /// </summary>
        public KsPrintFormat? CurrentFormat { get; set; }

        /// <summary>
        /// Some fields have a variable length, and have a field that is used to
        /// store the remaining length.  For example LogEntryDebugMessage has Name,
        /// Details and Data and all have variable lengths and have a preceding field
        /// that is used to specify the variable length.
        /// </summary>
        public int NameLength { get; set; }        
        /// <summary>
        /// Holds the byte count of the variable-length Data field; it is set by the DataLength
        /// field.
        /// </summary>
        public int DataLength { get; set; }
        /// <summary>
        /// Holds the byte count of the variable-length Details field. A length that was never set
        /// stays 0, which gives empty text.
        /// </summary>
        public int DetailsLength { get; set; }
    }
}
