using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The instance and role chosen for an adapter. The secondary (redundant) role needs the
    /// cable-redundancy licence; without it the role is always primary.
    /// </summary>
    public class NicPropertiesSelectionDialogueVM : PropertyChangedBase
    {
        private readonly ILicenseStatus _licenseStatus;
        private int? _selectedInstanceId;
        private bool _isSecondary;

        public NicPropertiesSelectionDialogueVM(IEnumerable<int> instanceIds, ILicenseStatus licenseStatus)
        {
            _licenseStatus = licenseStatus;
            InstanceIds = instanceIds.OrderBy(e => e).ToList();
            // Preselects the lowest id, e.g. 2 from {3, 2}. The cast to int? makes an empty list
            // give null rather than 0, so the dialogue returns nothing instead of an instance 0.
            _selectedInstanceId = InstanceIds.Cast<int?>().FirstOrDefault();
        }

        public IList<int> InstanceIds { get; }

        public int? SelectedInstanceId
        {
            get => _selectedInstanceId;
            set
            {
                if (_selectedInstanceId == value)
                {
                    return;
                }
                _selectedInstanceId = value;
                RaisePropertyChanged(nameof(SelectedInstanceId));
            }
        }

        public bool IsRoleSelectable => _licenseStatus.IsCableRedundancyLicensed;

        public bool IsSecondary
        {
            get => _isSecondary;
            set
            {
                if (_isSecondary == value)
                {
                    return;
                }
                _isSecondary = value;
                RaisePropertyChanged(nameof(IsSecondary));
            }
        }

        /// <summary>
        /// The licence is checked on every read, so a true IsSecondary counts for nothing while the
        /// licence is missing.
        /// </summary>
        public NicRole SelectedRole => IsSecondary && IsRoleSelectable ? NicRole.Secondary : NicRole.Primary;
    }
}
