/*
 * Static predicates that decide whether a log entry passes the type, source, index, text and
 * user-category filters held by a filter manager or user filter. The window view models combine
 * them in their FilterCallback methods.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class FilterHelper
    {
        /// <summary>
        /// Rejects first on type or source membership, then applies the index filter tied to the
        /// entry's source. Sources with no case below keep the default true and pass on type and
        /// source alone.
        /// </summary>
        public static bool TypeSourceIndexFilter(LogEntry entry, ILogFilterManager logFilterManager)
        {
            if (!logFilterManager.IsInTypeMap(entry.MessageType) || !logFilterManager.IsInSourceMap(entry.Source))
                return false;

            bool passCurrentIndexCriterion = true;
            switch (entry.Source)
            {
                case KsLogSource.logAxis:
                    passCurrentIndexCriterion = CheckIndexMatch(logFilterManager.GetAxisIndexes(), entry.SourceIndex);
                    break;
                // Input, output and module entries are all checked against the module index
                // filter.
                case KsLogSource.logInput:
                case KsLogSource.logOutput:
                case KsLogSource.logModule:
                    passCurrentIndexCriterion = CheckIndexMatch(logFilterManager.GetModuleIndexes(), entry.SourceIndex);
                    break;
                case KsLogSource.logGroup:
                    passCurrentIndexCriterion = CheckIndexMatch(logFilterManager.GetGroupIndexes(), entry.SourceIndex);
                    break;
                case KsLogSource.logSlave:
                    passCurrentIndexCriterion = CheckIndexMatch(logFilterManager.GetSlaveIndexes(), entry.SourceIndex);
                    break;
                case KsLogSource.logCam:
                    passCurrentIndexCriterion = CheckIndexMatch(logFilterManager.GetCamIndexes(), entry.SourceIndex);
                    break;
            }

            if (!passCurrentIndexCriterion)
                return false;

            return true;
        }

        /// <summary>
        /// Item1 is the all-indexes flag and short-circuits the list lookup. Example: (false, [1,
        /// 3]) passes index 3 but rejects index 2, while (true, []) passes any index.
        /// </summary>
        private static bool CheckIndexMatch((bool, List<short>) indexesInfo, int sourceIndex)
        {
            return indexesInfo.Item1 || (indexesInfo.Item2.Contains((short)sourceIndex));
        }

        /// <summary>
        /// An empty MustInclude list places no constraint; otherwise at least one token must occur
        /// in the message, ignoring case. Example: MustInclude ["error", "axis"] passes "Axis 2
        /// stopped" through the second token. Any MustExclude match then rejects the entry, even
        /// one that passed MustInclude.
        /// </summary>
        public static bool TextFilter(LogEntry entry, ILogFilterManager _logFilterManager)
        {
            bool isNotInMustInclude = _logFilterManager.MustInclude.Count > 0 && _logFilterManager.MustInclude.All(d => !entry.UiMessage.Contains(d, StringComparison.OrdinalIgnoreCase));
            if (isNotInMustInclude)
                return false;

            bool isInMustExclude = _logFilterManager.MustExclude.Count > 0 && _logFilterManager.MustExclude.Any(d => entry.UiMessage.Contains(d, StringComparison.OrdinalIgnoreCase));
            if (isInMustExclude)
                return false;

            return true;
        }

        /// <summary>
        /// A user entry passes only when both its category and its severity are enabled in the user
        /// filter.
        /// </summary>
        internal static bool UserFilter(LogEntry entry, UserLogFilter userFilter)
        {
            return userFilter.IsInCategoryMap((short)entry.UserCategory) && userFilter.IsInSeverityMap(entry.UserLogSeverity);
        }
    }
}
