/*
 * Computes how many bits the PDOs of one direction occupy in each sync manager (SM) and turns that
 * into text rows for a view. The constructor subscribes to the CoE model, the SM owner, the PDO
 * owner, the mouse-over access mode and the assignment notifier. Each subscription either
 * refreshes a cached value (TargetSms, TargetAssignmentType, IsPdosAssignableByUser) or re-raises
 * change notifications, so SingleSmUsage and SmUsages get read again. Both getters add up the bit
 * lengths of the PDOs whose selection for the target assignment type points at an SM and compare
 * that sum with the SM's maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public class SmUsageVM: PropertyChangedBase
    {
        /// <summary>
        /// Fixed for the life of the object; it decides which SMs and PDOs are counted and which
        /// PdoAssigned events matter.
        /// </summary>
        private readonly ESIBase.PdoDir _pdoDir;
        private readonly ISmOwner _smOwner;
        private readonly IPdoOwner _pdoOwner;
        private readonly ICoeModel _coeModel;
        private readonly IMouseOverAccessModeAssignType _mouseOverType;

        public SmUsageVM(IMouseOverAccessModeAssignType mouseOverType, ESIBase.PdoDir pdoDir, ISmOwner smOwner, IPdoOwner pdoOwner, ICoeModel coeModel, IPdoAssignNotifier assignNotifier)
        {
            _pdoDir = pdoDir;
            _smOwner = smOwner;
            _pdoOwner = pdoOwner;
            _coeModel = coeModel;
            _mouseOverType = mouseOverType;

            // Each Update* helper sets its value once right away and then subscribes. TargetSms is
            // first assigned by UpdateTargetSms below, and SingleSmUsage and SmUsages enumerate
            // it, so they need that call to have run.
            UpdateIsPdosAssignableByUser();

            // The two derived flags read IsMultipleIoSm from the SM owner, so a change there is
            // forwarded as a notification for each of them.
            this.RaiseNotificationWhenValueChanged(_smOwner, "IsMultipleIoSm", "IsSingleSmAssignableByUser");
            this.RaiseNotificationWhenValueChanged(_smOwner, "IsMultipleIoSm", "IsMultipleSmAssignableByUser");

            UpdateTargetAssignmentType();
            UpdateTargetSms();

            // A change to an SM's MaxBitLength changes the limit that usage is compared against,
            // so the usage rows are re-raised.
            _smOwner.Sms.DoWhenItemsChanged(
                changed =>
                {
                    RaiseSmUsagePropChanged();
                },
                false,
                nameof(ISmModel.MaxBitLength));

            // An assignment changes the counted sums only when it matches this view's direction
            // and current target type. For example, a Tx assignment is ignored by an Rx view.
            assignNotifier.PdoAssigned += (dir, type) =>
            {
                if (dir == _pdoDir)
                {
                    if (type == TargetAssignmentType)
                    {
                        RaiseSmUsagePropChanged();
                    }
                }
            };

            // A change to a PDO's BitLength changes the sums, so the rows are re-raised.
            _pdoOwner.GetPdos(_pdoDir).DoWhenItemsChanged(_ =>
            {
                RaiseSmUsagePropChanged();
            }, true, nameof(IPdoModel.BitLength));
        }

        private void UpdateIsPdosAssignableByUser()
        {
            // only manual configuration SM provides with possibility to select SM for a PDO
            void UpdateIsPdosAssignable()
            {
                // Only the manual and access mode configurations let the user pick the SM, and only when
                // the device supports PDO assignment.
                IsPdosAssignableByUser = _coeModel.IsPdoAssignmentSupported
                    && (_coeModel.SelectedPdoConfigType == ESIParser.PdoConfigType.Manual
                        || _coeModel.SelectedPdoConfigType == ESIParser.PdoConfigType.AccessMode);
            }

            UpdateIsPdosAssignable();
            _coeModel.DoWhenPropertyChanged(UpdateIsPdosAssignable, nameof(ICoeModel.IsPdoAssignmentSupported), nameof(ICoeModel.SelectedPdoConfigType));
        }

        private void UpdateTargetAssignmentType()
        {
            void UpdateAssignmentType()
            {
                // Manual configuration forces manual assignment; every other config type follows the
                // mouse-over access mode, which may be null.
                TargetAssignmentType = _coeModel.SelectedPdoConfigType == ESIParser.PdoConfigType.Manual
                    ? PdoAssignmentType.Manual
                    : _mouseOverType.MouseOverAccessModeAssignType;
            }

            UpdateAssignmentType();

            _coeModel.DoWhenPropertyChanged(UpdateAssignmentType, nameof(ICoeModel.SelectedPdoConfigType));
            _mouseOverType.DoWhenPropertyChanged(UpdateAssignmentType, nameof(IMouseOverAccessModeAssignType.MouseOverAccessModeAssignType));
        }

        private void UpdateTargetSms()
        {
            // The change details are ignored and the SM list is simply queried again, which lets
            // the first call pass null.
            void UpdateSms(SmartCollectionExtensions.ChangedItems<ISmModel> changed)
            {
                TargetSms = _smOwner.GetSms(_pdoDir);
            }

            UpdateSms(null);

            // Queries the SM list again when SMs change or an SM's Type changes.
            _smOwner.Sms.DoWhenItemsChanged(UpdateSms, true, nameof(ISmModel.Type));
        }

        private IEnumerable<ISmModel> _targetSms;
        private IEnumerable<ISmModel> TargetSms
        {
            get => _targetSms;
            set
            {
                // Assigning the same sequence again raises nothing.
                if (Equals(_targetSms, value))
                {
                    return;
                }

                _targetSms = value;
                RaisePropertyChanged(nameof(SingleSmUsage));
                RaisePropertyChanged(nameof(SmUsages));
                RaisePropertyChanged(nameof(TargetSms));
            }
        }

        /// <summary>
        /// Null when the mouse-over access mode gives no type. In that case no bits are counted and
        /// the usage text is empty.
        /// </summary>
        private PdoAssignmentType? _targetAssignmentType;
        private PdoAssignmentType? TargetAssignmentType
        {
            get => _targetAssignmentType;
            set
            {
                if (_targetAssignmentType == value)
                {
                    return;
                }

                _targetAssignmentType = value;
                RaisePropertyChanged(nameof(SingleSmUsage));
                RaisePropertyChanged(nameof(SmUsages));
                RaisePropertyChanged(nameof(TargetAssignmentType));
            }
        }

        private bool _isPdosAssignableByUser;
        public bool IsPdosAssignableByUser
        {
            get => _isPdosAssignableByUser;
            private set
            {
                if (_isPdosAssignableByUser == value) { return; }

                _isPdosAssignableByUser = value;
                RaisePropertyChanged(nameof(IsSingleSmAssignableByUser));
                RaisePropertyChanged(nameof(IsMultipleSmAssignableByUser));
                RaisePropertyChanged(nameof(IsPdosAssignableByUser));
            }
        }

        /// <summary>
        /// Both are false when PDOs can't be assigned by the user; otherwise exactly one is true,
        /// depending on IsMultipleIoSm.
        /// </summary>
        public bool IsSingleSmAssignableByUser => IsPdosAssignableByUser && !_smOwner.IsMultipleIoSm;
        public bool IsMultipleSmAssignableByUser => IsPdosAssignableByUser && _smOwner.IsMultipleIoSm;

        public SmUsageDesc SingleSmUsage
        {
            get
            {
                var sm = TargetSms.FirstOrDefault();
                // With no target SM, an empty row is returned that is not flagged as over the
                // limit.
                if (sm == null) { return new SmUsageDesc("", "", "", false); }

                return new SmUsageDesc("",
                    GetAccessModeDesc(TargetAssignmentType),
                    GetUsageDesc(sm, _pdoDir, TargetAssignmentType),
                    GetUsageExceedLimit(sm, _pdoDir, TargetAssignmentType));
            }
        }

        public IEnumerable<SmUsageDesc> SmUsages
        {
            get
            {
                var usages = new List<SmUsageDesc>();
                foreach (var sm in TargetSms)
                {
                    // Each SM gets its own row, labelled with its index, while SingleSmUsage
                    // leaves the label empty.
                    usages.Add(new SmUsageDesc(string.Format(LAN.SM_WITH_ID, sm.Index),
                        GetAccessModeDesc(TargetAssignmentType), 
                        GetUsageDesc(sm, _pdoDir, TargetAssignmentType),
                        GetUsageExceedLimit(sm, _pdoDir, TargetAssignmentType)));
                }

                return usages;
            }
        }

        /// <summary>
        /// Example: max 256 and used 300 gives the exceed-limit text; max 256 and used 48 gives the
        /// used-of-max text; a null max with used 64 gives the used-only text; a null used always
        /// gives an empty string.
        /// </summary>
        private string GetUsageDesc(ISmModel sm, ESIBase.PdoDir dir, PdoAssignmentType? assignmentType)
        {
            var (max, used) = GetMaxAndUsed(sm, dir, assignmentType);

            if (max == null)
            {
                if (used == null) { return string.Empty; }

                return string.Format(LAN.BITS_USED_STATUS, used);
            }

            if (used == null)
            {
                return string.Empty;
            }

            if (max >= used)
            {
                return string.Format(LAN.SOME_BITS_USED, used, max);
            }

            return string.Format(LAN.DATA_USAGE_EXCEED_LIMIT, used, max);
        }

        /// <summary>
        /// Used is null when no assignment type is set. Otherwise it is the sum of the bit lengths
        /// of PDOs whose current SM index for that type equals this SM's index. For example, PDOs
        /// of 32 and 16 bits on SM 2 give 48; with no matching PDOs the sum is 0, not null.
        /// </summary>
        private (uint?, int?) GetMaxAndUsed(ISmModel sm, ESIBase.PdoDir dir, PdoAssignmentType? assignmentType)
        {
            var max = sm.MaxBitLength;
            var used = assignmentType.HasValue ? _pdoOwner.GetPdos(dir)
                .Where(pdo => pdo.GetSmSelection(assignmentType.Value).CurrentSmIndex == sm.Index)
                .Sum(pdo => pdo.BitLength) : default(int?);
            return (max, used);
        }

        /// <summary>
        /// Over the limit only when both values are known and used is strictly greater than max.
        /// Used equal to max counts as fitting, which matches the &gt;= branch in GetUsageDesc.
        /// </summary>
        private bool GetUsageExceedLimit(ISmModel sm, ESIBase.PdoDir dir, PdoAssignmentType? type)
        {
            var (max, used) = GetMaxAndUsed(sm, dir, type);

            if (max == null || used == null)
            {
                return false;
            }

            return used > max;
        }

        private static string GetAccessModeDesc(PdoAssignmentType? assignmentType)
        {
            // Null and Manual both give an empty string, which makes SmUsageDesc.IsAccessModeType
            // false.
            if (!assignmentType.HasValue || assignmentType == PdoAssignmentType.Manual) { return string.Empty; }

            return assignmentType.Value.ToString();
        }

        public string Header
        {
            get
            {
                // Rx gets the output label; every other direction gets the input label.
                switch (_pdoDir)
                {
                    case ESIBase.PdoDir.Rx:
                        return LAN.OUTPUT_PROCESS_DATA_OBJECTS;
                    default:
                        return LAN.INPUT_PROCESS_DATA_OBJECTS;
                }
            }
        }

        /// <summary>
        /// Both properties are built from the same data, so they are always raised together.
        /// </summary>
        private void RaiseSmUsagePropChanged()
        {
            RaisePropertyChanged(nameof(SingleSmUsage));
            RaisePropertyChanged(nameof(SmUsages));
        }
    }

    /// <summary>
    /// Holds one immutable row of usage text for display.
    /// </summary>
    public class SmUsageDesc
    {
        public SmUsageDesc(string name, string accessMode, string usage, bool isSmUsageExceedsLimit)
        {
            Name = name;
            AccessMode = accessMode;
            Usage = usage;
            IsSmUsageExceedsLimit = isSmUsageExceedsLimit;
        }
        public string Name { get; }
        public string AccessMode { get; }
        /// <summary>
        /// True only when a non-manual assignment type produced a non-empty access mode name.
        /// </summary>
        public bool IsAccessModeType => !string.IsNullOrEmpty(AccessMode);
        public bool IsSmUsageExceedsLimit { get; }
        public string Usage { get; }
    }
}
