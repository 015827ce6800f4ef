/*
 * An abstract base for the two file-transfer view models. It holds the slave file name, the
 * password and the bootstrap flag, and requires the name and password to be non-empty. Every
 * property change, including subclass properties, triggers a full revalidation and a notification
 * for IsExecuteButtonEnabled, which is simply the inverse of HasErrors.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using log4net;
using MvvmValidation;
using System;
using System.Windows;
using Microsoft.Win32;

namespace KsTuning
{
    /// <summary>
    /// 发送文件到从站和从从站接收文件服务的界面相关的ViewModel基类
    /// </summary>
    public abstract class FoeVM: ValidatableViewModel
    {
        /// <summary>
        /// Subclasses call the module's Slave for transfers and read the module view model's Index
        /// and CustomName.
        /// </summary>
        protected IModuleModel _module;
        protected IModuleVM _moduleVM;

        protected FoeVM(IModuleVM moduleVM, IModuleModel module)
        {
            _moduleVM = moduleVM;
            _module = module;
            Validator.AddRule(nameof(FileNameInSlave), () => RuleResultHelper.AssertNotNullOrEmpty(FileNameInSlave));
            Validator.AddRule(nameof(Password), () => RuleResultHelper.AssertNotNullOrEmpty(Password));

            // The handler subscribes to this object's own PropertyChanged, so subclass properties
            // such as LocalFilePath also trigger revalidation.
            PropertyChanged += (s, e) =>
            {
                // Without this early return, raising IsExecuteButtonEnabled below would re-enter
                // the handler and recurse with no end.
                if (e.PropertyName == nameof(IsExecuteButtonEnabled))
                    return;

                // The whole rule set is validated on each change, not only the changed property,
                // so HasErrors reflects every field before the button state is announced.
                Validator.ValidateAll();
                RaisePropertyChanged(nameof(IsExecuteButtonEnabled));
            };
        }

        private string _fileNameInSlave;
        /// <summary>
        /// 从站上已经存在的，或者要创建的文件的文件名
        /// </summary>
        public string FileNameInSlave
        {
            get { return _fileNameInSlave; }
            set
            {
                if (string.Equals(_fileNameInSlave, value, StringComparison.Ordinal))
                    return;

                _fileNameInSlave = value;
                RaisePropertyChanged(nameof(FileNameInSlave));
            }
        }

        private string _password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;

                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// This value is passed unchanged as the first argument of both FoeWriteFile and
        /// FoeReadFile.
        /// </summary>
        private bool _bootstrap;
        /// <summary>
        /// 是否切换到bootstrap模式
        /// </summary>
        public bool Bootstrap
        {
            get { return _bootstrap; }
            set
            {
                if (_bootstrap == value)
                    return;

                _bootstrap = value;
                RaisePropertyChanged(nameof(Bootstrap));
            }
        }

        /// <summary>
        /// 执行按钮是否可用
        /// </summary>
        public bool IsExecuteButtonEnabled => !HasErrors;
    }
}
