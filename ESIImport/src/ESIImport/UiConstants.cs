/*
 * Upper limits for entry name and data type lengths, entry bit and offset values, and PDO size.
 */
namespace ESIImport
{
    public class UiConstants
    {
        public const int MAX_ENTRY_NAME_LENGTH = 1000;
        public const int MAX_ENTRY_DATATYPE_LENGTH = 100;
        public const int MAX_ENTRY_BIT = 10000000;
        public const int MAX_ENTRY_OFFSET = 10000000;
        public const int MAX_PDO_SIZE = 15000000;
    }
}
