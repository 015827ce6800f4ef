using RennoLix.KINGSTAR.AppCore;
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class SwitchingCounter : PropertyChangedBase, ISwitchingCounter
    {
        private int _switchingCount;

        public int SwitchingCount
        {
            get => _switchingCount;
            set
            {
                if (_switchingCount == value) return;
                _switchingCount = value;

                RaisePropertyChanged(nameof(IsSwitching));
                RaisePropertyChanged(nameof(SwitchingCount));
            }
        }

        public bool IsSwitching => SwitchingCount > 0;

        /// <summary>
        /// A count rather than a flag, so nested Execute calls keep IsSwitching true until the
        /// outermost one finishes. SkipIfSwitching during a switch returns false without
        /// running func.
        /// </summary>
        public async Task<bool> Execute(ExeCondition condition, Func<Task<bool>> func)
        {
            if (condition == ExeCondition.SkipIfSwitching && IsSwitching) return false;

            SwitchingCount++;
            try
            {
                return await func();
            }
            finally
            {
                SwitchingCount--;
            }
        }
    }
}
