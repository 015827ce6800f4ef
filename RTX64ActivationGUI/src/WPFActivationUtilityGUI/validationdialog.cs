using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
namespace WPFActivationUtilityGUI {
	public class ValidationDialog : Window, IComponentConnector {
		private const string ControlPanelMutextName = "RTX64ControlPanelMutex";

		internal Grid ErrorGrid;

		private bool _contentLoaded;

		public string ErrorsAndWarnings {
			set {
				Dispatcher.Invoke(delegate {
					string[] lines = value.Split(new char[2] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					int row = 0;
					foreach (string text in lines) {
						ErrorGrid.RowDefinitions.Add(new RowDefinition());
						TextBlock lineText = new TextBlock {
							Text = text
						};
						ErrorGrid.Children.Add(lineText);
						lineText.SetRow(row);
						lineText.SetColumn(0);
						StackPanel stackPanel = new StackPanel {
							Orientation = Orientation.Horizontal,
							Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
						};
						TextBlock goText = new TextBlock {
							Text = "Go "
						};
						stackPanel.Children.Add(goText);
						TextBlock hereLink = new TextBlock {
							Text = "here",
							TextDecorations = TextDecorations.Underline,
							Foreground = Brushes.Blue,
							Cursor = Cursors.Hand
						};
						hereLink.MouseUp += delegate {
							string applicationPath = null;
							string page = null;
							string rtx64Dir = Environment.GetEnvironmentVariable("RTX64Dir");
							if (text.ToLowerInvariant().Contains("scheduled task")) {
								applicationPath = rtx64Dir + "bin\\" + "RTX64TaskManager.exe";
							}
							else if (text.ToLowerInvariant().Contains("network ideal processor") || text.ToLowerInvariant().Contains("network timer ideal processor")) {
								applicationPath = rtx64Dir + "bin\\" + "RTX64ControlPanel.exe";
								page = "ConfigStackBehavior";
							}
							else if (text.ToLowerInvariant().Contains("network interface")) {
								applicationPath = rtx64Dir + "bin\\" + "RTX64ControlPanel.exe";
								page = "ManageInterfaces";
							}
							if (applicationPath != null) {
								LaunchTarget(applicationPath, page);
							}
						};
						stackPanel.Children.Add(hereLink);
						TextBlock toResolveText = new TextBlock {
							Text = " to resolve."
						};
						stackPanel.Children.Add(toResolveText);
						ErrorGrid.Children.Add(stackPanel);
						stackPanel.SetRow(row);
						stackPanel.SetColumn(1);
						row++;
					}
				});
			}
		}

		private static bool CplIsRunning {
			get {
				bool result = false;
				bool ownsMutex = false;
				Mutex mutex = new Mutex(initiallyOwned: false, ControlPanelMutextName);
				try {
					if (!mutex.WaitOne(0)) {
						result = true;
					}
					else {
						result = false;
						ownsMutex = true;
					}
					return result;
				}
				finally {
					if (ownsMutex) {
						mutex.ReleaseMutex();
					}
					mutex.Dispose();
				}
			}
		}

		internal static void BringToFront(string title) {
			IntPtr windowHandle = NativeMethods.FindWindow(null, title);
			if (!(windowHandle == IntPtr.Zero)) {
				NativeMethods.SetForegroundWindow(windowHandle);
			}
		}

		private static void LaunchTarget(string applicationPath, string page) {
			if (applicationPath.ToLowerInvariant().Contains("rtx64controlpanel")) {
				if (CplIsRunning) {
					if (!string.IsNullOrEmpty(page)) {
						string command = RennoLix.RTX64.Utility.Utility.FormatCplCommand("NavigateToPageCmd", page, true);
						byte[] bytes = System.Text.Encoding.ASCII.GetBytes(command);
						RTX64MessageBusManaged.MessageBusAPIs.RtmbSend((int)RTX64MessageBusManaged.MessageRegistry.RTX64_CONTROL_PANEL_QUEUE_ID, RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_MESSAGE_STRING, bytes, false);
					}
					BringToFront("RTX64 4.5 Control Panel");
					return;
				}
				using (BackgroundWorker backgroundWorker = new BackgroundWorker()) {
					backgroundWorker.DoWork += delegate {
						Process process = new Process {
							EnableRaisingEvents = true,
							StartInfo = { FileName = applicationPath }
						};
						process.StartInfo.Arguments = (string.IsNullOrEmpty(page) ? "" : ("NavigateToPageCmd " + page));
						process.StartInfo.UseShellExecute = false;
						process.StartInfo.CreateNoWindow = true;
						using (Process process2 = process) {
							_ = process2.Start();
							process2.Dispose();
						}
					};
					backgroundWorker.RunWorkerCompleted += delegate {
						BringToFront("RTX64 4.5 Control Panel");
					};
					backgroundWorker.RunWorkerAsync();
				}
			}
			else {
				using (BackgroundWorker backgroundWorker = new BackgroundWorker()) {
					backgroundWorker.DoWork += delegate {
						Process process = new Process {
							EnableRaisingEvents = true,
							StartInfo = {
								FileName = applicationPath,
								UseShellExecute = false,
								CreateNoWindow = true
							}
						};
						using (Process process2 = process) {
							_ = process2.Start();
							process2.Dispose();
						}
					};
					backgroundWorker.RunWorkerCompleted += delegate {
						BringToFront("RTX64 4.5 Task Manager");
					};
					backgroundWorker.RunWorkerAsync();
				}
			}
		}

		public ValidationDialog() {
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			base.DialogResult = true;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent() {
			if (!_contentLoaded) {
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/RTX64ActivationGUI;component/validationdialog.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target) {
			switch (connectionId) {
			case 1:
				ErrorGrid = (Grid)target;
				break;
			case 2:
				((Button)target).Click += Button_Click;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
