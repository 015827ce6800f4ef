using System.Windows;
using RennoLix.FENBEVEL.Base;

namespace RennoLix.FENBEVEL.TuningCore
{
	/// <summary>
	/// Interaction logic for ValueConversionDialogue.xaml
	/// </summary>
	public partial class ValueConversionDialogue : Window
	{
		public ValueConversionDialogue()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Shared by both OK and Cancel, so either button just closes the dialog without a result.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
