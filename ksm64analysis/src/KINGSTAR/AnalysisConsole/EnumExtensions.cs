/*
 * Extension helpers that turn the logging enums into the forms the console needs. GetMessageTypes
 * and GetSourceTypesExceptUser list the message types and sources that belong to a log kind. The
 * GetBitMap overloads turn an enum value into a single-bit mask; LogSelectionWriter writes such
 * 32-bit maps into shared memory. ToBindingItem pairs a value with its translated text from
 * TranslationHelper for list binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Standard logs get the seven status-style types, plus dbgUser when includeUserType is
        /// set. Trace logs get the sixteen trace types and never dbgUser.
        /// </summary>
        public static IEnumerable<DbgMsgType> GetMessageTypes(this LogType logType, bool includeUserType)
        {
            switch (logType)
            {
                case LogType.Standard:
                    var types = new List<DbgMsgType>
                        {
                            DbgMsgType.dbgError,
                            DbgMsgType.dbgStatus,
                            DbgMsgType.dbgScanBus,
                            DbgMsgType.dbgConfig,
                            DbgMsgType.dbgMailbox,
                            DbgMsgType.dbgSynchronization,
                            DbgMsgType.dbgCommand
                        };
                    if (includeUserType)
                    {
                        // Union drops duplicates and keeps the order of the first sequence, so
                        // dbgUser comes last, after the seven standard types.
                        return types.Union(new[] { DbgMsgType.dbgUser });
                    }
                    return types;
                case LogType.Trace:
                    return new List<DbgMsgType>
                        {
                            DbgMsgType.dbgTraceAcyXmit,
                            DbgMsgType.dbgTraceAcyRcv,
                            DbgMsgType.dbgTraceMbXmit,
                            DbgMsgType.dbgTraceMbRcv,
                            DbgMsgType.dbgTraceDcXmit,
                            DbgMsgType.dbgTraceDcRecv,
                            DbgMsgType.dbgTraceCyXmit,
                            DbgMsgType.dbgTraceCyRcv,
                            DbgMsgType.dbgTraceWr,
                            DbgMsgType.dbgTraceRd,
                            DbgMsgType.dbgTraceRwXmit,
                            DbgMsgType.dbgTraceRwRcv,
                            DbgMsgType.dbgTraceApi,
                            DbgMsgType.dbgTraceInterpolation,
                            DbgMsgType.dbgTracePid,
                            DbgMsgType.dbgTraceSynchronization,
                        };
            }

            // Any other LogType value reaches this call; if the call returns, the caller gets an
            // empty sequence instead of an exception.
            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return new List<DbgMsgType>();
        }

        /// <summary>
        /// The iterator is lazy. Enum.GetValues returns the values sorted by their underlying
        /// value, so sources come in numeric order with logUser left out.
        /// </summary>
        public static IEnumerable<KsLogSource> GetSourceTypesExceptUser()
        {
            foreach (var item in Enum.GetValues(typeof(KsLogSource)).OfType<KsLogSource>().Where(d => d != KsLogSource.logUser))
                yield return item;
        }

        /// <summary>
        /// Shifts a single bit to the enum's numeric position, e.g. a value of 3 gives 0x8. C#
        /// masks a uint shift count to its low five bits, so only values 0 to 31 give distinct
        /// bits.
        /// </summary>
        public static uint GetBitMap(this DbgMsgType value)
        {
            return 0x00000001u << (int)value;
        }

        public static uint GetBitMap(this KsLogSource value)
        {
            return 0x00000001u << (int)value;
        }

        public static uint GetBitMap(this KsLogSeverity value)
        {
            return 0x00000001u << (int)value;
        }

        /// <summary>
        /// The same mask for a raw short, used where a position is held as a number rather than an
        /// enum; the count is again masked to 0 to 31.
        /// </summary>
        public static uint GetBitMap(this short value)
        {
            return 0x00000001u << value;
        }

        /// <summary>
        /// Text comes from TranslationHelper.ToTranslation, and Value holds the enum itself so a
        /// selection can be mapped back to the type.
        /// </summary>
        public static BindingItem ToBindingItem(this DbgMsgType value) =>
            new BindingItem { Text = value.ToTranslation(), Value = value };

        public static BindingItem ToBindingItem(this KsLogSeverity value) =>
            new BindingItem { Text = value.ToTranslation(), Value = value };
    }
}
