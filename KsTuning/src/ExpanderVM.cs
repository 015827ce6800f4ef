using GalaSoft.MvvmLight;

namespace KsTuning
{
    /// <summary>
    /// A class that manaes a set of Expanders that are meant to be expanded one at a time.
    /// </summary>
    public class ExpanderVM : ViewModelBase, IExpanderVM
    {        
        /// <summary>
        /// Sets the currently expanded Expander that is expanded when the application starts
        /// </summary>
        public string DefaultExpandedItem { set { SetCurrentExpanded(value);}}

        /// <summary>
        /// The API to XAML for setting the current expander
        /// </summary>
        public string CurrentExpandedForXamlBinding
        {
            get{ return _currentExpanded;}
            set
            {
                // Setting the name that is already open clears it, so clicking an open expander
                // collapses it and none are open. Any other name replaces the open one, which
                // keeps at most one expanded.
                if (_currentExpanded == value)
                {
                    //Allow for the ability for a user to click an open expander to collapse it.
                    _currentExpanded = string.Empty;
                    RaisePropertyChanged("CurrentExpandedForXamlBinding");
                }
                else
                {
                    _currentExpanded = value;
                    RaisePropertyChanged("CurrentExpandedForXamlBinding");
                }
            }
        }

        /// <summary>
        /// Sets the Expader to be expanded by default in the UI
        /// </summary>
        public void SetCurrentExpanded(string value)
        {
            // Unlike the binding setter, this never toggles: setting the same name again keeps
            // that expander open.
            _currentExpanded = value;
            RaisePropertyChanged("CurrentExpandedForXamlBinding");
        }

        private string _currentExpanded;
    }
}
