/*
 * A view-model base that joins MVVM Light's ViewModelBase with MvvmValidation. One
 * ValidationHelper feeds both the Validator wrapper, through which subclasses add and run rules,
 * and an adapter that exposes the results as INotifyDataErrorInfo. Whenever the adapter reports
 * changed errors, the base raises PropertyChanged for that property and for HasErrors so bindings
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using MvvmValidation;

namespace KsTuning
{
    public abstract partial class ValidatableViewModelBase: ViewModelBase, IValidatable, INotifyDataErrorInfo, IPropertyChangedRaiser
    {
        private MvvmValidation.ValidationHelper _innerValidationHelper;
        protected ValidationHelperWrapper Validator { get; }
        private NotifyDataErrorInfoAdapter NotifyDataErrorInfoAdapter { get; }
        protected ValidatableViewModelBase()
        {
            // The wrapper and the adapter must share this one helper instance so that rules added
            // through Validator show up in GetErrors and HasErrors.
            _innerValidationHelper = new ValidationHelper();
            Validator = new ValidationHelperWrapper(_innerValidationHelper, this);
            NotifyDataErrorInfoAdapter = new NotifyDataErrorInfoAdapter(_innerValidationHelper);
            NotifyDataErrorInfoAdapter.ErrorsChanged += OnErrorsChanged;
        }

        public virtual void RaiseValidationDepedentPropertiesChanged() { }
        
        public virtual void OnValidated() { }

        /// <summary>
        /// ValidateAll on the wrapper already runs both hooks, so overrides of them run twice per
        /// call to Validate.
        /// </summary>
        public void Validate()
        {
            Validator.ValidateAll();
            RaiseValidationDepedentPropertiesChanged();
            OnValidated();
        }

        public virtual Task RevertInvalidInput_and_SetToModel() { return Task.Run(() => { }); }

        public virtual Task OnHidden() { return Task.Run(() => { }); }

        public virtual void OnVisible() { }

        private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            base.RaisePropertyChanged(e.PropertyName);
            base.RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// The interface version runs the rules asynchronously and skips both hooks, unlike the
        /// public Validate.
        /// </summary>
        Task<ValidationResult> IValidatable.Validate() { return _innerValidationHelper.ValidateAllAsync(); }

        public bool HasError(string propertyName)
        {
            // GetErrors returns null for a null name, which makes Cast throw, so HasError(null)
            // throws ArgumentNullException.
            return GetErrors(propertyName).Cast<object>().Count() > 0;
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (propertyName == null) return null;
            return NotifyDataErrorInfoAdapter.GetErrors(propertyName);
        }

        public bool HasErrors { get { return NotifyDataErrorInfoAdapter.HasErrors; } }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { NotifyDataErrorInfoAdapter.ErrorsChanged += value; }
            remove { NotifyDataErrorInfoAdapter.ErrorsChanged -= value; }
        }

        /// <summary>
        /// Sealed so subclasses cannot change how notifications are raised; CallerMemberName lets a
        /// property setter omit its own name.
        /// </summary>
        public sealed override void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }
}
