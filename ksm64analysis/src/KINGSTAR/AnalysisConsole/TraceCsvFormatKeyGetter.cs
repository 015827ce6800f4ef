/*
 * Picks a CSV layout key for a trace entry from its message type and format id. It holds no state,
 * so calls can run in any order and from any thread. GetCsvRow compares an entry's TraceMsgFormat
 * with General when it parses field data.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Maps interpolation format ids 0 to 10 and PID format id 1 to their own CSV layouts. Every
    /// other combination uses General.
    /// </summary>
    public static class TraceCsvFormatKeyGetter
    {
        /// <summary>
        /// The checks run in order and return on the first match. Example: dbgTraceInterpolation
        /// with format id 7 returns Interpolation7, while format id 11 or -1 falls through to
        /// General.
        /// </summary>
        public static TraceCsvFormatKey GetTraceMsgFormat(DbgMsgType messageType, int formatId)
        {
            if (messageType == DbgMsgType.dbgTraceInterpolation)
            {
                if (formatId == 0)
                {
                    return TraceCsvFormatKey.Interpolation0;
                }

                if (formatId == 1)
                {
                    return TraceCsvFormatKey.Interpolation1;
                }

                if (formatId == 2)
                {
                    return TraceCsvFormatKey.Interpolation2;
                }

                if (formatId == 3)
                {
                    return TraceCsvFormatKey.Interpolation3;
                }

                if (formatId == 4)
                {
                    return TraceCsvFormatKey.Interpolation4;
                }

                if (formatId == 5)
                {
                    return TraceCsvFormatKey.Interpolation5;
                }

                if (formatId == 6)
                {
                    return TraceCsvFormatKey.Interpolation6;
                }

                if (formatId == 7)
                {
                    return TraceCsvFormatKey.Interpolation7;
                }

                if (formatId == 8)
                {
                    return TraceCsvFormatKey.Interpolation8;
                }

                if (formatId == 9)
                {
                    return TraceCsvFormatKey.Interpolation9;
                }

                if (formatId == 10)
                {
                    return TraceCsvFormatKey.Interpolation10;
                }
            }
            else if (messageType == DbgMsgType.dbgTracePid)
            {
                // For PID traces only format id 1 has its own key. Example: dbgTracePid with id 0
                // or 2 returns General.
                if (formatId == 1)
                {
                    return TraceCsvFormatKey.Pid1;
                }
            }

            // Reached by an interpolation or PID id with no match, and by every other message type
            // whatever its format id.
            return TraceCsvFormatKey.General;
        }
    }
}
