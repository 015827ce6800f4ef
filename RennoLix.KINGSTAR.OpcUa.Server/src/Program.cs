/*
 * Starts the OPC UA server process. It configures log4net from a file beside the executable, loads
 * the server configuration XML, calls CertificateCreator with two month values from app settings
 * and checks the certificate, then claims a machine-wide mutex so that only one instance runs.
 * Next it deletes a temporary directory, starts KingstarServer, and either waits for Enter in an
 * interactive session or runs under the Windows service host. Each Wait blocks until its
 * asynchronous step ends, so a failure stops startup before the server starts.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using log4net;
using log4net.Config;
using Opc.Ua;
using Opc.Ua.Configuration;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	class Program
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const string ServiceName = "KINGSTAROpcUaService";
		public const string MutexName = "Global\\KINGSTAROpcUaService_Mutex_FIHFLQ3R";
		/// <summary>
		/// The static field keeps the acquired mutex referenced for the life of the process, and
		/// the single-instance claim lasts as long as it is owned.
		/// </summary>
		public static Mutex SingleInstanceMutex;

		static void Main(string[] args)
		{
			var log4NetConfigFilePath = new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/RennoLix.KINGSTAR.OpcUa.Server.log4net.config");
			XmlConfigurator.ConfigureAndWatch(log4NetConfigFilePath);

			if (!Debugger.IsAttached)
			{
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			}

			_logger.Info("Starting server");
			var application = new ApplicationInstance
			{
				ApplicationType = ApplicationType.Server,
				ConfigSectionName = "KingstarServer"
			};
			application.LoadApplicationConfiguration(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/KingstarServer.Config.xml", false).Wait();

			CertificateCreator.RecreateCertificateIfNotValid(application, GetConfig("DefaultCertificateLifeTimeInMonths"), GetConfig("CertificateRecreationThresholdInMonths"));

			application.CheckApplicationInstanceCertificate(false, 0).Wait();

			// The check runs after certificate handling but before the temp directory is deleted
			// and the server starts, so a second instance throws before touching either.
			VerifySingleInstance();

			if (Directory.Exists(ManagementWrapper.TMP_FILES_DIR_PATH))
			{
				Directory.Delete(ManagementWrapper.TMP_FILES_DIR_PATH, true);
			}

			application.Start(new KingstarServer()).Wait();

			RunAsServiceOrConsole(application);
		}

		static ushort GetConfig(string key)
		{
			try
			{
				// A missing key gives null, and a value that is not numeric or lies outside
				// 0..65535 fails to parse. Both cases are logged and rethrown with the key in the
				// message. Example: "12" returns 12.
				return ushort.Parse(ConfigurationManager.AppSettings[key]);
			}
			catch (Exception ex)
			{
				string msg = "Failed to get config " + key;
				_logger.Error(msg, ex);
				throw new Exception(msg, ex);
			}
		}

		private static void RunAsServiceOrConsole(ApplicationInstance application)
		{
			if (Environment.UserInteractive)
			{
				Console.WriteLine("KINGSTAR OPC UA Server");


				// Prints the second configured base address, so the configuration must list at
				// least two base addresses or this index throws.
				Console.WriteLine("Address: " + application.ApplicationConfiguration.ServerConfiguration.BaseAddresses[1]);
				Console.WriteLine("Press enter to exit");
				Console.ReadLine();
			}
			else
			{
				// When not interactive, ServiceBase.Run blocks until the service stops, which
				// keeps the already started server running.
				using (Service service = new Service())
				{
					ServiceBase.Run(service);
				}
			}
		}

		private static void VerifySingleInstance()
		{
			var mutexSecurity = new MutexSecurity();
			// Everyone is granted Synchronize and Modify, so instances under other accounts can
			// open and wait on the same Global mutex.
			mutexSecurity.AddAccessRule(
				new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
									MutexRights.Synchronize | MutexRights.Modify,
									AccessControlType.Allow)
			);

			SingleInstanceMutex = new Mutex(false, MutexName, out bool created, mutexSecurity);

			// WaitOne(0) tests ownership without blocking; false means another process holds the
			// mutex.
			if (!SingleInstanceMutex.WaitOne(0))
			{
				throw new Exception("Another instance of the server is already running");
			}

			_logger.Info("Mutex " + MutexName + " is acquired");
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			_logger.Error(e.ExceptionObject.ToString());
			Console.WriteLine(e.ExceptionObject.ToString());
		}
	}
}
