using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Collections.Generic;

namespace KsTuning
{
    public static class MatchSummarizer
    {
        /// <summary>
        /// The text says "same" only when neither list holds a Different or None pair. None on either
        /// side still produces the "different" text.
        /// </summary>
        public static string GenerateScanResultSummary<T>(int foundAxisCount, int foundIoCount, IEnumerable<PairBase<T>> axisPairs, IEnumerable<PairBase<T>> ioPairs) where T : PairSlave
        {
            string msg = string.Format(LAN.SCAN_RESULT_AXES_IO_COUNT, foundAxisCount, foundIoCount);

            var axisResult = GetMatchResult(axisPairs);
            var ioResult = GetMatchResult(ioPairs);

            MatchResult allResult;
            // With no Different, any None gives None, and None falls into the "different" message below.
            if (axisResult == MatchResult.Different || ioResult == MatchResult.Different) allResult = MatchResult.Different;
            else if (axisResult == MatchResult.Identical && ioResult == MatchResult.Identical) allResult = MatchResult.Identical;
            else allResult = MatchResult.None;
            if (allResult == MatchResult.Identical) msg += " " + LAN.SAME_AS_PROJECT_SETTINGS;
            else msg += " " + LAN.DIFFERENT_FROM_PROJECT_SETTINGS;

            return msg;
        }

        /// <summary>
        /// None pairs are counted in sameCount. A list with no Different and no None pairs, including
        /// an empty list, gives Identical. For example, [None, Identical] gives None and [] gives Identical.
        /// </summary>
        static MatchResult GetMatchResult<T>(IEnumerable<PairBase<T>> pairs) where T : PairSlave
        {
            MatchResult result;
            int differentCount = 0, sameCount = 0;
            foreach (var item in pairs)
            {
                switch (item.OriginalFoundToSavedComparison)
                {
                    case MatchResult.Different:
                        differentCount++;
                        break;
                    case MatchResult.None:
                        sameCount++;
                        break;
                    default:
                        break;
                }
            }

            if (differentCount > 0) result = MatchResult.Different;
            else if (sameCount > 0) result = MatchResult.None;
            else result = MatchResult.Identical;
            return result;
        }
    }
}
