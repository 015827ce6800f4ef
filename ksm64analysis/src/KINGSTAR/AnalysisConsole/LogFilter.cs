/*
 * Holds the include and exclude string lists edited by the filter UI on top of the inherited
 * selection state, and raises a change notification when either list is replaced. IsEqualTo and
 * CopyDataFrom first delegate to the base versions, then handle the two lists.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents data that can be changed through user manipulating the Filter UI
    /// </summary>
    public class LogFilter : LogSelection, ILogFilterManager
    {
        public const string TEXT_SEPARATOR = ";;";

        /// <summary>
        /// Log entries must have all of these strings.
        /// </summary>
        public List<string> MustInclude
        {
            get => _mustInclude;

            set
            {
                // List Equals compares references, so assigning a new list with the same strings
                // still notifies, while editing the current list in place does not.
                if (Equals(_mustInclude, value))
                    return;

                _mustInclude = value;
                RaisePropertyChanged(nameof(MustInclude));
            }
        }

        /// <summary>
        /// Log entries must not have any of these strings.
        /// </summary>
        public List<string> MustExclude
        {
            get => _mustExclude;

            set
            {
                if (Equals(_mustExclude, value))
                    return;

                _mustExclude = value;
                RaisePropertyChanged(nameof(MustExclude));
            }
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so calls through a LogSelection
        /// reference skip the lists. Order is ignored: each item here must be in the other list,
        /// and the counts must match.
        /// </summary>
        public new bool IsEqualTo(ILogFilterManager logFilterManager)
        {
            if (base.IsEqualTo(logFilterManager))
            {
                if (MustInclude.All(logFilterManager.MustInclude.Contains) &&
                    MustInclude.Count == logFilterManager.MustInclude.Count)
                {
                    if (MustExclude.All(logFilterManager.MustExclude.Contains))
                    {
                        return MustExclude.Count == logFilterManager.MustExclude.Count;
                    }
                }
            }
            return false;
        }

        public new void CopyDataFrom(ILogFilterManager logFilterManager)
        {
            base.CopyDataFrom(logFilterManager);
            // The setter stores whatever list it is given without copying it.
            MustInclude = logFilterManager.MustInclude;
            MustExclude = logFilterManager.MustExclude;
        }

        private List<string> _mustInclude = new List<string>();
        private List<string> _mustExclude = new List<string>();
    }
}
