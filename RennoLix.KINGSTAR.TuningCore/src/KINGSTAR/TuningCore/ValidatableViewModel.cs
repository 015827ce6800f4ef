/*
 * Base view model that adds visibility tracking and overridable asynchronous hooks, which do
 * nothing by default. Setting visibility does not call OnVisible or OnHidden, so callers must
 * invoke those hooks separately.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public abstract class ValidatableViewModel : ValidatableViewModelBase
    {
        private bool _isVisible;

        public virtual Task RevertInvalidInput_and_SetToModel()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnHidden()
        {
            return Task.CompletedTask;
            
        }

        public virtual void OnVisible()
        {
            
        }

        public void SetIsVisible(bool value)
        {
            IsVisible = value;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                // Returns early on an unchanged value, so PropertyChanged fires only on a real
                // change.
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }
    }
}
