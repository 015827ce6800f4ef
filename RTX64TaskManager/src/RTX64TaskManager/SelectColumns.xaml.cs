using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RTX64TaskManager
{
    /// <summary>
    /// Interaction logic for SelectColumns.xaml
    /// </summary>
    public partial class SelectColumns : Window, INotifyPropertyChanged
    {
        //Event for property changed.
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All start false, so every extra column is unticked unless the caller sets the properties
        /// before showing the dialog.
        /// </summary>
        bool _showCpu;
        bool _showAffinity;
        bool _showPid;
        bool _showScheduled;

        /// <summary>
        /// Create instance of SelectColumns class
        /// </summary>
        public SelectColumns()
        {
		    InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties; CheckBox
            // IsChecked binds two-way by default, so ticking a box writes straight back to the
            // matching property.
            DataContext = this;
            
        }

		/// <summary>
		/// Gets or sets the Cpu boolean
		/// </summary>
        public bool ShowCpu
        {
            get => _showCpu;
            set
            {
                _showCpu = value;
                // CallerMemberName passes "ShowCpu" as the property name.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Affinity boolean
        /// </summary>
        public bool ShowAffinity
        {
            get => _showAffinity;
            set
            {
                _showAffinity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the PID boolean
        /// </summary>
        public bool ShowPid
        {
            get => _showPid;
            set
            {
                _showPid = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ShowScheduled boolean
        /// </summary>
        public bool ShowScheduled
        {
            get => _showScheduled;
            set
            {
                _showScheduled = value;
                OnPropertyChanged();
            }
        }

        private void SelectColumns_OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
        }

		/// <summary>
		/// Raises the property changed event
		/// </summary>
		/// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

		/// <summary>
		/// Event when buttonbase is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true; WPF only
            // allows this on a window shown with ShowDialog.
            DialogResult = true;
        }
    }
}
