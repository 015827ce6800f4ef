using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectSaver
    {
        void SaveKst_WithDialog(); // 이름표 "저장" 버튼에 해당
        void SaveKstAs_WithDialog(); // 이름표 "다른 이름으로 저장" 버튼에 해당
        /// <summary>
        /// Asks to save unsaved changes; the result tells the caller whether to cancel.
        /// </summary>
        CancelAction AskToSaveUnsavedChanges();
    }
}
