/*
 * Holds the settings for one launch entry: file name, parameters, affinity mask, ideal processor
 * and memory choice. Each property setter stores its value and then raises PropertyChanged through
 * OnNotifyPropertyChanged, so bound views see every change. Setting UseLocalMemory also rewrites
 * LocalMemoryString, so that one assignment raises two notifications. Equals and GetHashCode use
 * the same five fields and leave LocalMemoryString out, so two items that differ only in that text
 * still count as equal.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RTX64TaskManager
{
    /// <summary>
    /// One launch entry. Equality compares FileName and Parameters ignoring case under the current
    /// culture, and compares affinity, ideal processor and memory choice exactly.
    /// </summary>
    public class LaunchItem : INotifyPropertyChanged, IEquatable<LaunchItem>
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _fileName;

        /// <summary>
        /// The defaults give empty strings rather than null for the two text fields.
        /// </summary>
        public LaunchItem(string fileName = "", string parameters = "")
        {
            FileName = fileName;
            Parameters = parameters;
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                // CallerMemberName fills in "FileName" here. The event fires on every assignment,
                // even when the value has not changed.
                OnNotifyPropertyChanged();
            }
        }


        private ulong _affinity;

        public ulong Affinity
        {
            get => _affinity;
            set
            {
                _affinity = value;
                OnNotifyPropertyChanged();
            }
        }

        private int _idealprocessor;

        public int IdealProcessor
        {
            get => _idealprocessor;
            set
            {
                _idealprocessor = value;
                OnNotifyPropertyChanged();
            }
        }

        private string _parameters;

        public string Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// "Windows" matches the false default of _useLocalMemory, so the text and the flag agree
        /// before either is set.
        /// </summary>
        string _localMemoryString = "Windows";

        public string LocalMemoryString
        {
            get => _localMemoryString;
            set
            {
                _localMemoryString = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _useLocalMemory;
        public bool UseLocalMemory
        {
            get => _useLocalMemory;
            set
            {
                _useLocalMemory = value;
                // UseLocalMemory is announced first. The LocalMemoryString setter below then
                // raises its own notification.
                OnNotifyPropertyChanged();
                // LocalMemoryString always follows this flag: "Local" when set, otherwise
                // "Windows".
                LocalMemoryString = _useLocalMemory ? "Local" : "Windows";
            }
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a LaunchItem becomes null here and compares unequal.
            return this.Equals(obj as LaunchItem);
        }

        public override int GetHashCode()
        {
            // Strings are hashed with the same current-culture, case-insensitive comparer that
            // Equals uses, so "App.exe" and "app.exe" with equal other fields give the same hash.
            // The running total is multiplied by 7 before each field is added.
            return (((((unchecked(13 * 7) + StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.FileName)) * 7 + StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Parameters)) * 7  +
                                                        this.Affinity.GetHashCode()) * 7 +
                                                        this.IdealProcessor.GetHashCode()) * 7 +
                                                        this.UseLocalMemory.GetHashCode());
        }

        public bool Equals(LaunchItem other)
        {
            if (other == null)
            {
                return false;
            }

            // string.Compare returns 0 for two null strings, and it ranks null below any other
            // string. So both-null fields match, and null never matches "".
            return string.Compare(FileName, other.FileName, StringComparison.CurrentCultureIgnoreCase) == 0 &&


                   string.Compare(Parameters, other.Parameters, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                   Affinity == other.Affinity &&
                   IdealProcessor == other.IdealProcessor &&
                   UseLocalMemory == other.UseLocalMemory;
        }

        public override string ToString()
        {
            // A null FileName shows as an empty string.
            return FileName ?? "";
        }
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string name = "")
        {
            // The null-conditional skips the call when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
