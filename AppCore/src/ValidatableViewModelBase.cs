/*
 * A base view model that ties MvvmValidation into WPF error display and setting binding. A single
 * ValidationHelper is shared by the wrapper used for rules and by the NotifyDataErrorInfoAdapter
 * that reports errors. When the adapter signals a change, the base raises PropertyChanged for that
 * property and for HasErrors. A full validation runs through the wrapper and then calls the two
 * overridable hooks, and setting binding is forwarded to a SettingBinder built with this instance.
 */
using MvvmValidation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public abstract class ValidatableViewModelBase : PropertyChangedBase, IValidatable, INotifyDataErrorInfo, IPropertyChangedRaiser, ISettingBindingTarget
	{
		private readonly ValidationHelper _innerValidationHelper;
		protected ValidationHelperWrapper Validator { get; }
		private NotifyDataErrorInfoAdapter NotifyDataErrorInfoAdapter { get; }
		private readonly SettingBinder _settingBinder;

		IPropertiesValidator ISettingBindingTarget.Validator => Validator;

		protected ValidatableViewModelBase()
		{
			// The wrapper and the adapter must share this one helper, so that rules added through
			// Validator show up in GetErrors and HasErrors.
			_innerValidationHelper = new ValidationHelper();
			Validator = new ValidationHelperWrapper(_innerValidationHelper, this);
			NotifyDataErrorInfoAdapter = new NotifyDataErrorInfoAdapter(_innerValidationHelper);
			NotifyDataErrorInfoAdapter.ErrorsChanged += OnErrorsChanged;
			_settingBinder = new SettingBinder(this);
		}

		/// <summary>
		/// A hook that the wrapper calls after each validation, empty here; override it to raise
		/// PropertyChanged for properties computed from validation state.
		/// </summary>
		public virtual void RaiseValidationDepedentPropertiesChanged()
		{
		}

		public virtual void OnValidated()
		{
		}

		/// <summary>
		/// Validator.ValidateAll already invokes both hooks itself, so each override is entered
		/// twice for every call to this method.
		/// </summary>
		public void Validate()
		{
			Validator.ValidateAll();
			RaiseValidationDepedentPropertiesChanged();
			OnValidated();
		}

		/// <summary>
		/// The changed property and HasErrors are both raised, so bindings re-read their error
		/// state after any change.
		/// </summary>
		private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			RaisePropertyChanged(e.PropertyName);
			RaisePropertyChanged(nameof(HasErrors));
		}

		/// <summary>
		/// The explicit interface version runs all rules asynchronously on the inner helper and
		/// skips both hooks.
		/// </summary>
		Task<ValidationResult> IValidatable.Validate()
		{
			return _innerValidationHelper.ValidateAllAsync();
		}

		/// <summary>
		/// propertyName must not be null: GetErrors returns null for it, and Cast then throws
		/// ArgumentNullException.
		/// </summary>
		public bool HasError(string propertyName)
		{
			return GetErrors(propertyName).Cast<object>().Count() > 0;
		}

		public IEnumerable<string> GetErrors()
		{
			// Returns every error across all targets as strings, taken from the helper's result.
			return Validator.GetResult().ErrorList.Select(err => err.ToString());
		}

		public IEnumerable GetErrors(string propertyName)
		{
			// A null name returns null rather than any entity-level errors.
			if (propertyName == null) return null;
			return NotifyDataErrorInfoAdapter.GetErrors(propertyName);
		}

		public bool HasErrors => NotifyDataErrorInfoAdapter.HasErrors;

		/// <summary>
		/// Subscribers attach directly to the adapter, alongside the base's own OnErrorsChanged
		/// handler.
		/// </summary>
		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
		{
			add => NotifyDataErrorInfoAdapter.ErrorsChanged += value;
			remove => NotifyDataErrorInfoAdapter.ErrorsChanged -= value;
		}

		/// <summary>
		/// Both overloads delegate to the binder; this one names an optional value property, and
		/// the next takes a callback for valid values.
		/// </summary>
		protected void BindSetting<T>(ITextInputSource<T> setting, string inputTextPropertyName, string inputValuePropertyName = null) where T : IEquatable<T>, new()
		{
			_settingBinder.BindSetting<T>(setting, inputTextPropertyName, inputValuePropertyName);
		}

		protected void BindSetting<T>(ITextInputSource<T> setting, string inputTextPropertyName, Action<T> onValidValueChanged) where T : IEquatable<T>, new()
		{
			_settingBinder.BindSetting<T>(setting, inputTextPropertyName, onValidValueChanged);
		}

		/// <summary>
		/// Public, unlike the two overloads above; it links a setting to a UI selection through
		/// getter and setter delegates.
		/// </summary>
		public void BindSettingWithSelected<T>(ISetting<T> setting, Func<T> getUiSelectedValue, Action<T> setUiSelectedItem, string selectedItemPropertyName) where T : IEquatable<T>, new()
		{
			_settingBinder.BindSettingWithSelected<T>(setting, getUiSelectedValue, setUiSelectedItem, selectedItemPropertyName);
		}
	}
}
