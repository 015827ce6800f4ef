/*
 * Holds one pair of device slaves, the one found and the one saved, and keeps each assigned slave
 * linked back to this pair through its Parent. Assigning either side reparents the slave, raises a
 * change notification and refreshes the comparisons kept by the base pair class.
 */
using System;
using System.Diagnostics;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class DevPair : PairBase<DevSlave>
    {
        private DevSlave _found;
        public override DevSlave Found
        {
            get => _found;
            set
            {
                // Reassigning the same slave returns early, so no notification or comparison
                // refresh runs for an unchanged value.
                if (object.Equals(_found, value))
                {
                    return;
                }
                if (value != null)
                {
                    value.Parent = this;
                }
                _found = value;
                RaisePropertyChanged("Found");
                UpdateFoundToSavedComparison();
            }
        }

        private DevSlave _saved;
        public override DevSlave Saved
        {
            get => _saved;
            set
            {
                if (object.Equals(_saved, value))
                {
                    return;
                }
                if (value != null)
                {
                    value.Parent = this;
                    // Only a slave placed on the saved side is marked as having an editable custom
                    // name; a found slave is left as it is.
                    value.IsCustomNameEditable = true;
                }
                _saved = value;
                RaisePropertyChanged("Saved");
                UpdateFoundToSavedComparison();
                // The saved side also refreshes the original-found comparison, which the Found
                // setter does not.
                UpdateOriginalFoundToSavedComparison();
            }
        }

        public override string ToString()
        {
            // Outside a debugger the base format is returned; with one attached it reads e.g.
            // Index=3, Found=[A], Saved=[], where an empty name means that side is null.
            if (!Debugger.IsAttached) return base.ToString();

            var foundName = Found?.Name ?? "";
            var savedName = Saved?.Name ?? "";
            return $"Index={Index}, Found=[{foundName}], Saved=[{savedName}]";
        }
    }
}
