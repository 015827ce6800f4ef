/*
 * Confirmation dialog for sending one device's configuration. The isAxis flag shows either the
 * power-off warning or the cannot-send-length note. Setting DeviceName fills the device name into
 * the localized prompt text.
 */
using System.Windows;
using KsLanguage;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for SingleDeviceDownloadDialogue.xaml
	/// </summary>
	public partial class SingleDeviceDownloadDialogue : Window
	{
		#region Fields

		private string _deviceName;

		#endregion

		#region Constructors

		public SingleDeviceDownloadDialogue(bool isAxis)
		{
			InitializeComponent();
			tbPowerOffWarning.Visibility = isAxis ? Visibility.Visible : Visibility.Collapsed;
			tbCannotSendLength.Visibility = isAxis ? Visibility.Collapsed : Visibility.Visible;
		}
		#endregion

		#region Props

		public string DeviceName
		{
			get => _deviceName;
			set
			{
				_deviceName = value;
				// The prompt is rebuilt only when DeviceName is set, so until then it keeps the
				// text defined in the XAML.
				tbSendConfigToDevice.Text = string.Format(LAN.SEND_AXIS_CONFIG_TO_KS, _deviceName);
			}
		}

		#endregion

		#region Event handlers

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		#endregion
	}
}
