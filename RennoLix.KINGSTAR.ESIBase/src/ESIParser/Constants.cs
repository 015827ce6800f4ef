/*
 * Holds the ESI hex prefix plus sentinel values: -1 means none assigned or absent, and 0 means no
 * entry-count limit.
 */
namespace ESIParser {
	public static class Constants {
		public const string ESI_HEX_PREFIX = "#x";
		public const int NOT_ASSIGNED_TO_SM = -1;
		public const int NO_LIMIT_ON_MAX_ENTRY_COUNT = 0;
		public const int NO_SM = -1;
		public const int NO_INCREMENT = -1;
		public const int NO_SLOT_GROUP = -1;
		public const int NO_SLOT_INDEX = -1;
	}
}
