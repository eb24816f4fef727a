/*
 * Brings the Windows service for ZalraVo.exe into line with the user's choice, or removes it in
 * start-as-application mode. An existing service is kept when its registered command line matches
 * or the exe is missing. Otherwise it is stopped, deleted and recreated. Each step posts a
 * progress message, and ServiceExists is set from a final check.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Linq;
using GarbeLio.WinApi;
using GarbeLio.Resources;
using GarbeLio.Model;
using System.ServiceProcess;


namespace GarbeLio.Commands
{
	internal class RunServiceCommand : CommandBase<OverallViewModel>
	{
		private readonly CultureInfo _translationCulture;

		public RunServiceCommand(CommandBasicArgs<OverallViewModel> basicArgs)
			: base(basicArgs)
		{
			// The UI culture is captured when the command is built and restored in Execute, so the
			// resource strings look up text in that culture.
			_translationCulture = Thread.CurrentThread.CurrentUICulture;
		}

		public override void Execute(object parameter)
		{
			Thread.CurrentThread.CurrentUICulture = _translationCulture;
			// The quoted exe path with the /RunAsService argument attached. It is the command line
			// the service is created with below.
			string exePath = Path.Combine(Environment.CurrentDirectory, @"ZalraVo.exe");
			string servicePath = "\"" + exePath + "\" /RunAsService";
			IWindowsServiceNameProvider serviceNameProvider = new WindowsServiceNameBuilder(_basicArgs.ViewModel.DisplayProductName, Assembly.GetEntryAssembly().Location, _basicArgs.ViewModel.DomainSystemNames.ToArray());
			WindowsServices service = new WindowsServices(serviceNameProvider);

			Trace.TraceInformation("serviceName:" + serviceNameProvider.ServiceName + " servicePath" + servicePath);

			bool mustCreateService = true;

			UpdateProgress(Strings.CheckingZalraVoServiceExistance);
			
			if (service.DoesServiceExist())
			{
				UpdateProgress(Strings.CheckingZalraVoServiceExePath);
				// A matching path needs no change. A missing exe also keeps the old service,
				// because there would be nothing to point a new one at.
				if (!File.Exists(exePath) || servicePath == service.GetServicePath())
				{
					mustCreateService = false;
				}
				else
				{
					UpdateProgress(Strings.StoppingZalraVoService);
					service.StopService();
					UpdateProgress(Strings.DeletingZalraVoService);
					service.DestroyService();
					mustCreateService = true;
				}
			}

			//Если запуск происходит "как приложение"
			if (_basicArgs.ViewModel.IsStartAsAppChecked)
			{
				// This runs after the block above, so a service that was kept there is still
				// removed in application mode.
				if (service.DoesServiceExist())
				{
					service.StopService();
					service.DestroyService();
				}
				_basicArgs.UpdateProgres("");
				return;
			}

			if (mustCreateService)
			{
				UpdateProgress(Strings.CreatingZalraVoService);
				service.CreateService(_basicArgs.ViewModel.DisplayProductName, servicePath, null, null, null);
			}
			UpdateProgress(Strings.ChckingIfZalraVoServiceIsWorking);
			// The service is started if it is not running, whether it was just created or kept.
			if (!service.IsRunning)
			{
				UpdateProgress(Strings.StartingZalraVoService);
				service.StartService();
			}
			UpdateProgress(Strings.CheckingZalraVoServiceExistance);
			ViewModel.ServiceExists = service.DoesServiceExist();
			if (ViewModel.ServiceExists)
			{
				_basicArgs.UpdateProgres(Strings.ZalraVoServiceIsReady);
			}
		}		
	}
}
