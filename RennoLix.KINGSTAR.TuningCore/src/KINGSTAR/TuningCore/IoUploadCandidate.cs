/*
 * Wraps one IO module as a selectable entry. Its index and custom name are copied once at
 * construction, so later changes to the module config are not reflected here.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoUploadCandidate : PropertyChangedBase
    {
        #region 필드

        /// <summary>
        /// Candidates start selected, so each one is included unless it is explicitly deselected.
        /// </summary>
        private bool _isSelected = true;

        #endregion

        #region 생성자

        public IoUploadCandidate(IoCamp io)
        {
            Index = io.ModuleConfig.IndexConfigVal;
            CustomName = io.ModuleConfig.CustomNameConfigVal;
            IO = io;
        }

        #endregion

        #region 속성

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public int Index { get; }

        public string CustomName { get; }

        public IoCamp IO { get; }

        #endregion
    }
}
