/*
 * Fixed column header texts, kept as static read-only strings so every user of a column refers to
 * the same label.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class ColumnNames
    {
        public static readonly string TIME = "Time";

        public static readonly string MESSAGE_TYPE = "Message type";

        public static readonly string SOURCE = "Source";

        public static readonly string SOURCE_INDEX = "Source index";

        public static readonly string MESSAGE = "Message";

        public static readonly string DATA = "Data";
    }
}
