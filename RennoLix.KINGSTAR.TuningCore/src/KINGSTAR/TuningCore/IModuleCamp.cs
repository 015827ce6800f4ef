using RennoLix.KINGSTAR.Base;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// ViewModel과 Model을 모두 담고 있는 클래스.
    /// </summary>
    public interface IModuleCamp
    {
        /// <summary>
        /// Pairs a module's view model, model and config together with its index and type.
        /// </summary>
        IModuleVM ModuleVM { get; }
        IModuleModel Module { get; }
        IModuleConfig ModuleConfig { get; }
        /// <summary>
        /// Index before filtering is applied, kept for upload and download.
        /// </summary>
        int Index { get; } // 업로드와 다운로드에서 사용하기 위해서 filter를 적용하지 않은 index를 저장하기 위한 프로퍼티
        ModuleType ModuleType { get; }
        /// <summary>
        /// Settable disposer released when the camp is removed.
        /// </summary>
        IDisposable Disposer { get; set; }
    }
}
