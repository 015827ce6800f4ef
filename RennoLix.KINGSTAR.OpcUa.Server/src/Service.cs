/*
 * Defines the Windows service class that Program passes to ServiceBase.Run, plus the installer
 * that registers it. Both use Program.ServiceName, so the installed name matches the running
 * service. The installer registers the service to run under LocalSystem and start automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	class Service : ServiceBase
	{
		public Service()
		{
			ServiceName = Program.ServiceName;
		}

		protected override void OnStart(string[] args)
		{

		}

		protected override void OnStop()
		{

		}
	}

	[RunInstaller(true)]
	public class KINGSTAROpcUaServiceInstaller : Installer
	{
		public KINGSTAROpcUaServiceInstaller()
		{
			var processInstaller = new ServiceProcessInstaller();
			var serviceInstaller = new ServiceInstaller();

			processInstaller.Account = ServiceAccount.LocalSystem;
			processInstaller.Username = null;
			processInstaller.Password = null;


			serviceInstaller.DisplayName = Program.ServiceName;
			serviceInstaller.ServiceName = Program.ServiceName;
			serviceInstaller.StartType = ServiceStartMode.Automatic;

			Installers.Add(processInstaller);
			Installers.Add(serviceInstaller);
		}
	}
}
