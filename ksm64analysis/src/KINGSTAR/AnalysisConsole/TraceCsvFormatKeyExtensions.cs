/*
 * Maps each trace CSV format key to the folder and base file name its CSV output uses. PID and
 * general traces get their own folders. Every interpolation format shares the Interpolation
 * folder, with either a numbered name or a descriptive one.
 */
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Used by csv files only. MsgFormat can be mapped to one of this items.
    /// </summary>
    public static class TraceCsvFormatKeyExtensions
    {
        private const string TRACE_FOLDER = "Trace";
        private const string PID_FOLDER = "Pid";
        private const string INTERPOLATION_FOLDER = "Interpolation";

        private const string TRACE_FILE_NAME_PREFIX = "Trace";
        private const string PID_FILE_NAME_PREFIX = "Pid";
        private const string INTERPOLATION_FILE_NAME_PREFIX = "Interpolation";

        /// <summary>
        /// Example: Interpolation1 gives ("Interpolation", "Interpolation1"), while Interpolation3
        /// gives ("Interpolation", "SingleAxis_Motion"). Any key not listed reaches the
        /// NotSupportedException below.
        /// </summary>
        public static (string FolderName, string FileName) GetFileInfo(this TraceCsvFormatKey key)
        {
            switch (key)
            {
                case TraceCsvFormatKey.Pid1:
                    return (PID_FOLDER, PID_FILE_NAME_PREFIX);
                case TraceCsvFormatKey.General:
                    return (TRACE_FOLDER, TRACE_FILE_NAME_PREFIX);
                case TraceCsvFormatKey.Interpolation0:
                    // For formats 0 to 2, the folder constant doubles as the file-name prefix,
                    // with the number appended.
                    return (INTERPOLATION_FOLDER, INTERPOLATION_FOLDER + "0");
                case TraceCsvFormatKey.Interpolation1:
                    return (INTERPOLATION_FOLDER, INTERPOLATION_FOLDER + "1");
                case TraceCsvFormatKey.Interpolation2:
                    return (INTERPOLATION_FOLDER, INTERPOLATION_FOLDER + "2");
                case TraceCsvFormatKey.Interpolation3:
                    return (INTERPOLATION_FOLDER, "SingleAxis_Motion");
                case TraceCsvFormatKey.Interpolation4:
                    return (INTERPOLATION_FOLDER, "Group_VectorControl");
                case TraceCsvFormatKey.Interpolation5:
                    return (INTERPOLATION_FOLDER, "Estimate");
                case TraceCsvFormatKey.Interpolation6:
                    return (INTERPOLATION_FOLDER, "Synchronization_Cam");
                case TraceCsvFormatKey.Interpolation7:
                    return (INTERPOLATION_FOLDER, "Synchronization_GearInPos1");
                case TraceCsvFormatKey.Interpolation8:
                    return (INTERPOLATION_FOLDER, "Group_AxisControl");
                case TraceCsvFormatKey.Interpolation9:
                    return (INTERPOLATION_FOLDER, "Synchronization_Gear");
                case TraceCsvFormatKey.Interpolation10:
                    return (INTERPOLATION_FOLDER, "Synchronization_GearInPos0");
            }

            throw new NotSupportedException();
        }
    }
}
