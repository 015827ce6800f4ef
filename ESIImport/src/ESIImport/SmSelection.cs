/*
 * Models the sync manager choice for one PDO, one assignment type and one direction, for binding
 * in a selection list. It keeps no assignment of its own: the current sync manager is read from
 * IKSPdoSmAccess. A new choice is sent out as a PdoAssignRequested event, after which the UI is
 * told to re-read the current value. The lists of assignable sync managers and of excluding PDOs
 * are rebuilt when SmAssignmentChanged reports this direction and type, and KSPdoSmChanged for
 * this type refreshes the selection. The index -1 stands for no sync manager throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public class SmSelection : PropertyChangedBase , IPdoAssignRequester
    {
        private readonly ISmExcluded _smAssignable;
        private readonly IKSPdoSmAccess _ksPdoSmAccess;

        private readonly IPdoModel _pdo;
        private readonly PdoDir _pdoDir;

        public SmSelection(PdoAssignmentType assignmentType, PdoDir pdoDir, 
            IPdoModel pdo, ISmExcluded smAssignable, IKSPdoSmAccess ksPdoSmAccess, ISmAssignChangeNotifier smAssignChangeNotifier)
        {
            _pdo = pdo;
            _pdoDir = pdoDir;

            AssignmentType = assignmentType;

            _smAssignable = smAssignable;

            _ksPdoSmAccess = ksPdoSmAccess;

            // Run once here so both lists are set before the first binding reads them.
            UpdateAssignableAndExcludedBy();
            smAssignChangeNotifier.SmAssignmentChanged += (dir, type) =>
            {
                if (dir == pdoDir && type == assignmentType)
                {
                    UpdateAssignableAndExcludedBy();
                }
            };

            _ksPdoSmAccess.KSPdoSmChanged +=  (_, type) => {
                if (type == assignmentType)
                {
                    RaisePropertyChanged(nameof(SelectedSm));
                    RaisePropertyChanged(nameof(IsSmAssigned));
                }
            };
        }

        public void UpdateAssignableAndExcludedBy()
        {
            // Both are deferred LINQ queries, so each enumeration asks _smAssignable again and
            // reflects its state at that moment. The PDO's own excluded sync manager is dropped
            // from the result.
            IEnumerable<int> GetAssignableSms() =>
                _smAssignable.GetAssignableSMs(_pdo.Index, _pdoDir, AssignmentType)
                .Where(smIdx => smIdx != _pdo.ExcludedSm);

            IEnumerable<uint> GetExcludedByPdos() => 
                _smAssignable.GetExcludedBy(_pdo.Index, _pdoDir, AssignmentType);

            AssignableSms = GetAssignableSms();
            ExcludedByPdos = GetExcludedByPdos();
        }

        public int CurrentSmIndex => _ksPdoSmAccess.GetSm(AssignmentType);


        public PdoAssignmentType AssignmentType { get; }

        private IEnumerable<uint> _excludedByPdos;

        public IEnumerable<uint> ExcludedByPdos { 
            get => _excludedByPdos;
            private set
            {
                // Each update passes a new query object, so this reference comparison does not
                // suppress the notifications.
                if(Equals(_excludedByPdos, value))
                {
                    return;
                }
                _excludedByPdos = value;
                RaisePropertyChanged(nameof(NotAssignableDescription));
                RaisePropertyChanged(nameof(ExcludedByPdos));
            }
        }

        private IEnumerable<int> _assignableSms;
        public IEnumerable<int> AssignableSms {
            get => _assignableSms;
            private set
            {
                if(Equals(_assignableSms, value))
                {
                    return;
                }
                _assignableSms = value;
                RaisePropertyChanged(nameof(IsAssignable));
                RaisePropertyChanged(nameof(AssignableSmsWithNone));
                RaisePropertyChanged(nameof(SelectedSm));

                RaisePropertyChanged(nameof(AssignableSms));
            }
        }

        public bool IsAssignable => AssignableSms.Any();

        public string NotAssignableDescription
        {
            get
            {
                // Example: a PDO excluded by two other PDOs that also has excluded sync manager 2
                // gets two sentences, which JoinDescription numbers.
                var d1 = ExcludedByPdos.Count() > 0
                  ? string.Format(LAN.EXCLUDED_BY, string.Join(", ", ExcludedByPdos.Select(idx => idx.ToUiHexText())))
                  : string.Empty;

                var d2 = _pdo.ExcludedSm != -1
                    ? string.Format(LAN.EXCLUDED_SM_DESC, _pdo.ExcludedSm)
                    : string.Empty;

                return JoinDescription(d1, d2);
            }
        }

        public string SelectionDescription
        {
            get
            {
                // A mandatory PDO adds a first sentence. The second comes from LAN.EXCLUDES, or
                // from LAN.EXCLUDES_NONE when no PDOs are excluded.
                var d1 = _pdo.Mandatory ? LAN.MANDATORY_DESC : string.Empty;

                var d2 = _pdo.Excludes.Count > 0
                    ? string.Format(LAN.EXCLUDES, string.Join(", ", _pdo.Excludes.Select(idx => idx.ToUiHexText())))
                    : LAN.EXCLUDES_NONE;

                return JoinDescription(d1, d2);
            }
        }

        private static string JoinDescription(params string[] sentences)
        {
            // Returns null, not an empty string, when every sentence is empty. A single sentence
            // is returned without a number.
            var removeEmptySentences = sentences.Where(a => !string.IsNullOrEmpty(a));
            if (!removeEmptySentences.Any())
            {
                return null;
            }

            if (removeEmptySentences.Count() == 1)
            {
                return removeEmptySentences.First();
            }

            // Numbered list
            string text = "";
            // Example: "A" and "B" become "1. A", a line break, then "2. B".
            int number = 1;
            foreach (var sentence in removeEmptySentences)
            {
                var newLine = number > 1 ? Environment.NewLine : "";
                text += $"{newLine}{number}. {sentence}";
                number++;
            }

            return text;
        }

        public bool MustBeAssignedToDefaultSm => _pdo.Mandatory;

        public IEnumerable<BindingItem> AssignableSmsWithNone
        {
            get
            {
                // The -1 entry comes first and Union drops duplicates. For example, assignable 2
                // and 3 give items shown as "-", "2" and "3".
                return new List<int> { -1 }.Union(AssignableSms)
                .Select(IndexToBindingItem);
            }
        }

        public BindingItem SelectedSm
        {
            // Null when the current index is not among the items, since FirstOrDefault then finds
            // no match.
            get => AssignableSmsWithNone.FirstOrDefault(smIndex => (int)smIndex.Value == CurrentSmIndex);
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(SelectedSm, value))
                {
                    return;
                }

                // The setter does not store the choice; it requests the assignment and then
                // notifies, so the binding reads the real current index. While a request is being
                // handled, a nested set (for example through Assign) only notifies and raises no
                // second request.
                if (!_isAssigning)
                {
                    RaisePdoAssignRequested((int)value.Value, CurrentSmIndex);
                    // A further notification is raised later from a thread-pool task, after the
                    // synchronous one below.
                    Task.Run(() => { RaisePropertyChanged(nameof(SelectedSm)); });
                }

                RaisePropertyChanged(nameof(SelectedSm));
            }
        }

        public event EventHandler<PdoAssignRequestEventArgs> PdoAssignRequested;

        private bool _isAssigning;
        private void RaisePdoAssignRequested(int requestedSm, int currentSm)
        {
            if (requestedSm == currentSm)
            {
                // Requesting the index that is already current is treated as a caller error, and
                // no event is raised.
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            _isAssigning = true;
            PdoAssignRequested?.Invoke(this,
                new PdoAssignRequestEventArgs(requestedSm, currentSm, _pdo, AssignmentType));
            _isAssigning = false;
        }

        public void Assign(int smIndex)
        {
            // Single throws when smIndex is neither -1 nor an assignable sync manager.
            SelectedSm = AssignableSmsWithNone.Single(a => (int)a.Value == smIndex);
        }

        private static BindingItem IndexToBindingItem(int index)
        {
            return new BindingItem
            {
                Text = index >= 0 ? index.ToString() : "-",
                ToolTip = index >= 0 ? index.ToString() : LAN.NONE,
                Value = index
            };
        }

        public bool IsSmAssigned
        {
            get => CurrentSmIndex != -1;
            set
            {
                if (IsSmAssigned == value)
                {
                    return;
                }

                int requestedIdx;
                if (value)
                {
                    // Assigning takes the first assignable sync manager. For example, with
                    // assignable 1 and 2 and nothing current, this requests 1 in place of -1. When
                    // nothing is assignable, the setter throws instead.
                    if (!AssignableSms.Any())
                    {
                        throw new NotSupportedException(
                            $"No sync manager could be assigned for {_pdo.Index.ToUiHexText()}");
                    }

                    requestedIdx = AssignableSms.First();
                }
                else
                {
                    requestedIdx = -1;
                }


                RaisePdoAssignRequested(requestedIdx, CurrentSmIndex);

                // Raised after the request so the binding re-reads CurrentSmIndex, whatever the
                // handlers did.
                RaisePropertyChanged(nameof(IsSmAssigned));
            }
        }
    }
}
