using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// One row of the add-slave wizard: the device found at an index and the project module it
    /// becomes.
    /// </summary>
    public abstract class BusPair : PairBase<BusSlave>
    {
        private BusSlave _found;
        private BusSlave _saved;

        public override BusSlave Found
        {
            get => _found;
            set
            {
                if (Equals(_found, value))
                    return;
                if (value != null)
                    value.Parent = this;
                _found = value;
                RaisePropertyChanged(nameof(Found));
                UpdateFoundToSavedComparison();
            }
        }

        public override BusSlave Saved
        {
            get => _saved;
            set
            {
                if (Equals(_saved, value))
                    return;
                if (value != null)
                {
                    value.Parent = this;
                    // Only a module the wizard creates takes its name from here (PairSaver); a project module
                    // keeps its own, so its name is not offered for editing.
                    value.IsCustomNameEditable = value.IsNewlyCreated;
                }
                _saved = value;
                RaisePropertyChanged(nameof(Saved));
                UpdateFoundToSavedComparison();
                UpdateOriginalFoundToSavedComparison();
            }
        }
    }

    public class BusAxisPair : BusPair
    {
        private bool _copyNumerator = true;

        /// <summary>
        /// Whether the saved axis takes the found device's encoder resolution as its numerator.
        /// </summary>
        public bool CopyNumerator
        {
            get => _copyNumerator;
            set => Set(ref _copyNumerator, value);
        }
    }

    public class BusIoPair : BusPair
    {
    }
}
