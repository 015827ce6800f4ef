/*
 * Observable selection state for the module UI. It holds the selected module camp plus read-only
 * flags, grouped for the radio buttons, the prohibited checks and the start button. Only
 * SelectedModule is assignable; everything else is exposed get-only and is read through
 * property-change notifications.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesSelection : INotifyPropertyChanged
    {
        /// <summary>
        /// UI가 선택한 통신 모듈. Axis 또는 IO만 가질 수 있음.
        /// </summary>
        IModuleCamp SelectedModule { get; set; }


        /// <summary>
        /// Typed views of the selection; they cannot be assigned, only SelectedModule can.
        /// </summary>
        AxisCamp SelectedAxis { get; }
        IoCamp SelectedIO { get; }

        #region 모듈 라디오 버튼
        bool IsAxisSelected { get; }
        bool IsIoSelected { get; }
        bool IsModuleSelected { get; }
        #endregion

        #region Prohibited 체크의 활성화
        // 모듈
        bool IsProhibitedModuleSelected { get; }
        /// <summary>
        /// Prohibited and non-prohibited selection are separate properties, so a view can bind to
        /// either state without a converter.
        /// </summary>
        bool IsNonProhibitedModuleSelected { get; }

        // Axis
        bool IsNonProhibitedAxisSelected { get; }

        // IO
        bool IsNonProhibitedIoSelected { get; }
        #endregion

        #region Start 버튼
        /// <summary>
        /// The start-button flags divide the selection by online or offline state, by motion or
        /// manual axis mode, and by axis or IO.
        /// </summary>
        bool IsOfflineAxisSelected { get; }
        bool IsOnlineAxisSelected { get; }
        bool IsMotionAxisSelected { get; }

        /// <summary>
        /// 잘못 Mode가 설정된 축을 수정할 때
        /// </summary>
        bool IsOnlineAxisModeMismatchAxisSelected { get; }
        bool IsOpMotionAxisSelected { get; }
        bool IsOnlineMotionAxisSelected { get; }
        bool IsOnlineManualAxisSelected { get; }
        bool IsOfflineManualAxisSelected { get; }

        bool IsOnlineIoSelected { get; }
        bool IsOfflineIoSelected { get; }
        bool IsOnlineModuleSelected { get; }
        bool IsOfflineModuleSelected { get; }

        bool IsOpAxisOrIoSelected { get; }
        #endregion
    }
}
