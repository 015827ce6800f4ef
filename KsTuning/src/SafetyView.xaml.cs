/*
 * User control for safety settings; its two buttons pass the negative or positive limit sensor to
 * the view model's EditSensor.
 */
using KsTuning.Controls;
namespace KsTuning
{
	/// <summary>
	/// Interaction logic for SafetyView.xaml
	/// </summary>
	public partial class SafetyView : KUserControl
    {
        public SafetyView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Reads the data context on each call, giving null when it is not a SafetyVM.
        /// </summary>
        public SafetyVM VM
        {
            get { return this.DataContext as SafetyVM; }
        }
        private void btnEditNegativeLimit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            VM.EditSensor(VM.SafetyUI.NegativeLimit);
        }
        private void btnEditPositiveLimit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            VM.EditSensor(VM.SafetyUI.PositiveLimit);
        }
    }
}
