/*
 * Shared string constants for script and config names, the comment marker and version strings used
 * by project code.
 */
using System.Xml.Schema;

namespace RennoLix.KINGSTAR.TuningCore {
	public static class StConstants {
	
		public const string SCRIPT_KSMAIN = "KsMain";
		public const string SCRIPT_KSAXES = "KsAxes";
		public const string SCRIPT_CAM_TABLES = "KsCamTables";
		public const string AXIS_CONFIG = "AxisConfig";
		public const string CAM_CONFIG = "CamConfig";
		/// <summary>
		/// Fixed to a lone line feed on every platform.
		/// </summary>
		public const string NEW_LINE = "\n";
		public const string COMMENT = "//";
		public const string MIN_SUPPORTED_VERSION = "4.0";
		public const string PROJECT_VERSION = "4.5.5.5326";
	}
}
