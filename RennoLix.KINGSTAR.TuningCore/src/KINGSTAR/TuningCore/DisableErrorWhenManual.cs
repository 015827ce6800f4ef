/*
 * Reports error display as disabled while the axis is in manual or not-set mode, re-raising
 * DisableError's change notification whenever the axis signals that IsInManualOrNotSetMode
 * changed.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DisableErrorWhenManual : PropertyChangedBase, IDisableErrorInfo
    {
        private readonly IAxisModel _axis;

        public DisableErrorWhenManual(IAxisModel axis)
        {
            _axis = axis;

            _axis.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IAxisModel.IsInManualOrNotSetMode))
                {
                    RaisePropertyChanged(nameof(DisableError));
                }
            };
        }

        public bool DisableError => _axis.IsInManualOrNotSetMode;
    }
}
