// Stands in for the MvvmValidation library (not served here): presents a ValidationHelper's last
// results as INotifyDataErrorInfo, raising ErrorsChanged for each target whose errors changed.
using System;
using System.Collections;
using System.ComponentModel;

namespace MvvmValidation
{
    public class NotifyDataErrorInfoAdapter : INotifyDataErrorInfo
    {
        private readonly ValidationHelper _validator;

        public NotifyDataErrorInfoAdapter(ValidationHelper validator)
        {
            _validator = validator;
            _validator.ResultChanged += target => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(target as string));
        }

        public bool HasErrors => !_validator.GetResult().IsValid;

        public IEnumerable GetErrors(string propertyName) => _validator.GetErrors(propertyName);

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    }
}
