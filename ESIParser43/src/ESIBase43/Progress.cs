/*
 * A progress window that the user cannot close: showing it disables the main window if that window
 * implements IDisable, and CloseFromCode re-enables it before closing, after which the owner is
 * brought to the front.
 */
using System;
using System.Windows.Controls;

namespace ESIBase
{
	public partial class Progress : System.Windows.Window
	{
		/// <summary>
		/// Set just before Close so Window_Closing lets that close through; any other close attempt
		/// is cancelled.
		/// </summary>
		bool _closeFromCode;

		public Progress()
		{
			InitializeComponent();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			if (this.Owner != null)
				Extensions.BringToFront(this.Owner);
		}

		public TextBlock CurFile
		{
			get
			{
				return curFile;
			}
		}

		public ProgressBar ProgressBar
		{
			get
			{
				return progressBar;
			}
		}

		public void CloseFromCode()
		{
			_closeFromCode = true;
			if (System.Windows.Application.Current.MainWindow is IDisable disable)
				disable.SetDisable(false);
			this.Close();
		}

		public void ShowAndDisableMainWindow()
		{
			if (System.Windows.Application.Current.MainWindow is IDisable disable)
				disable.SetDisable(true);
			this.Show();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!_closeFromCode)
				e.Cancel = true;
		}
	}
}
