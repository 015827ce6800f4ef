/*
 * Applies RTSS subsystem startup-type changes given on the command line and reports problems in
 * message boxes. Main walks the arguments in order, maps each recognised option value to a call on
 * the lazily created ConfigSubsystem, and returns 0 on success or -1 on the first invalid value or
 * failed change. WinContainer supplies the owner window for those message boxes.
 */
using System;
using System.Windows.Forms;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using Subsystem = RennoLix.RTX64.Config.Subsystem;

namespace RTX64ControlPanelHelper
{
	static class Program
    {
		#region Fields

		private static Subsystem _configSubsystem;
		private static Product _product;
		private static RennoLix.RTX64.Control.Subsystem _controlSubSystem;
        private static Network _configRtxNetwork;
        private static Device _configDevice;

		#endregion

		#region Properties

        /// <summary>
        /// Each property creates its object on first read and then keeps returning that same
        /// instance.
        /// </summary>
        public static Subsystem ConfigSubsystem
		{
			get { return _configSubsystem ?? (_configSubsystem = new Subsystem()); }
		}

		public static Product Product
		{
			get { return _product ?? (_product = new Product()); }
		}

		public static RennoLix.RTX64.Control.Subsystem ControlSubsystem
		{
			get
			{
				return _controlSubSystem ?? (_controlSubSystem = new RennoLix.RTX64.Control.Subsystem());
			}
		}

        public static Network ConfigRtxNetwork
        {
            get { return _configRtxNetwork ?? (_configRtxNetwork = new Network()); }
            // Assigning null makes the next read create a new Network.
            set { _configRtxNetwork = value; }
        }

        public static Device ConfigDevice
        {
            get { return _configDevice ?? (_configDevice = new Device()); }
        }

        #endregion

		/// <summary>
		///  The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string[] cmdLineArgArray = Environment.GetCommandLineArgs();
			// Element 0 is the program path, so a length of 1 means no options were given.
			if (cmdLineArgArray.Length <= 1)
				return 0;

			WinContainer win32Window = new WinContainer();

			int idx = 1;
			while(idx < cmdLineArgArray.Length)
			{
				// The index moves past the option name here, and matching ignores case;
				// unrecognised names are skipped.
				switch (cmdLineArgArray[idx++].ToLower())
				{
					case "subsystemstartuptype":
						// A trailing option with no value ends the loop.
						if(idx >= cmdLineArgArray.Length)
							continue;

						SubsystemStartMode startMode;

						// For example, "subsystemstartuptype Manual" selects DEMAND_START.
						switch (cmdLineArgArray[idx++].ToLower())
						{
							case "automatic":
								startMode = SubsystemStartMode.BOOT_START;
								break;

							case "manual":
								startMode = SubsystemStartMode.DEMAND_START;
								break;

							case "reset":
								ConfigSubsystem.ResetStartMode();
								// This continues the outer loop, skipping the StartMode assignment
								// below.
								continue;

							default:
								MessageBox.Show(
									win32Window,
									"Invalid startup mode for the RTSS Subsystem",
									"RTX64 Control Panel");
								return -1;
						}
						try
						{
							// Each option takes effect as soon as it is parsed, so a later failure
							// leaves earlier changes in place.
							ConfigSubsystem.StartMode = startMode;
						}
						catch (Exception ex)
						{
							MessageBox.Show(
								win32Window,
								string.Format("Error changing the startup type\n{0}",  ex.Message),
								"RTX64 Control Panel",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return -1;
						}

						break;
				}
			}

			return 0;
		}
    }

	class WinContainer : IWin32Window
	{
		private IntPtr _handle = IntPtr.Zero;

		public IntPtr Handle
		{
			get
			{
				// The handle is looked up again until a nonzero one is found, then reused.
				if (_handle == IntPtr.Zero)
					_handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
				return _handle;
			}
		}

    }



}
