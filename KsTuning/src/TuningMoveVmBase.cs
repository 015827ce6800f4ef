/*
 * Base for tuning-move view models. It holds the axis, its config and the shared PID validation
 * state, and routes their change events into subclass hooks. Axis power and alarm changes call
 * RaiseValidationDepedentPropertiesChanged, and any PID-state change calls
 * RaiseIsCommandButtonEnabledChanged.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
	public abstract class TuningMoveVmBase : ValidatableViewModelBase, IExecutable
	{
		protected IAxisModel Axis { get; }
		protected IAxisConfig AxisConfig { get; }
		private readonly IPidParametersValidationState _pidParametersValidationState;

		public abstract bool IsExecutable();
		protected abstract void RaiseIsCommandButtonEnabledChanged();
		protected abstract void UpdateMotionParameters();
		protected abstract void AddValidationRules();

		public TuningMoveVmBase(IAxisModel axis, IAxisConfig axisConfig, IPidParametersValidationState pidParametersValidationState)
		{
			this.Axis = axis;
			this.AxisConfig = axisConfig;
			this._pidParametersValidationState = pidParametersValidationState;
			// These overrides run before the derived constructor's body, so they must not rely on
			// fields set there; an offline axis gets neither defaults nor rules here.
			if (axis.IsOnline)
			{
				UpdateMotionParameters();
				AddValidationRules();
			}
			this.Axis.PropertyChanged += (s, e) =>
			{
				switch (e.PropertyName)
				{
					case nameof(IAxisModel.PowerOn):
					case nameof(IAxisModel.IsAlarming):
						RaiseValidationDepedentPropertiesChanged();
						break;
				}
			};
			pidParametersValidationState.PropertyChanged += (s, e) => RaiseIsCommandButtonEnabledChanged();
			GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<RequestForUpdatingMotionParameters>(this, (msg) => UpdateMotionParameters());
		}

		protected bool IsPidParamsValid()
		{
			return _pidParametersValidationState.IsPidParamsValid;
		}
	}
}
