/*
 * Adds a display name and input/output PDO lengths to ModuleType. Each setter ignores an
 * assignment equal to the stored value. Otherwise it reports the change twice: through
 * RaisePropertyChanged with a KSPropertyChangedArgs key, then through the base
 * OnNotifyPropertyChanged with the property name. The lengths start at 0 and the name at null.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESI42
{
    /// <summary>
    /// 从XML文件转换过来的新模块类
    /// </summary>
    public class KSModuleType : ModuleType
    {
        private string _displayName;
        private int _inputLength;
        private int _outputLength;
        /// <summary>
        /// 显示模块名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
            set
            {
                // Case-sensitive ordinal check: changing "IO" to "io" notifies, while an identical
                // string or null over null returns silently.
                if (string.Equals(this._displayName, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._displayName = value;
                // Records the change by its KSPropertyChangedArgs key before raising the UI notification; every
                // setter here uses this order.
                this.RaisePropertyChanged(KSPropertyChangedArgs.DisplayName);
                base.OnNotifyPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// 输入Pdo长度
        /// </summary>
        public int InputLength
        {
            get
            {
                return this._inputLength;
            }
            set
            {
                // Re-assigning the stored length, e.g. 8 when it is 8, raises nothing; any int,
                // including a negative one, is stored without checks.
                if (this._inputLength == value)
                {
                    return;
                }
                this._inputLength = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.InputLength);
                base.OnNotifyPropertyChanged("InputLength");
            }
        }

        /// <summary>
        /// 输出Pdo长度
        /// </summary>
        public int OutputLength
        {
            get
            {
                return this._outputLength;
            }
            set
            {
                if (this._outputLength == value)
                {
                    return;
                }
                this._outputLength = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.OutputLength);
                base.OnNotifyPropertyChanged("OutputLength");
            }
        }
    }
}
