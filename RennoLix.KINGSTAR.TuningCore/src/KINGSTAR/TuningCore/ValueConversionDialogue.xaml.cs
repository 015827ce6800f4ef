using System.Windows;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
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
		/// Shared by both OK and Cancel: either button closes the dialog; OK's command has already
		/// marked the entries as accepted.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
