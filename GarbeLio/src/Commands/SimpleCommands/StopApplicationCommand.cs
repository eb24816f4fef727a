/*
 * Asks a running ZalraVo host to stop by calling Stop over a named pipe whose address depends on
 * the current directory.
 */
using System;
using System.Globalization;
using GarbeLio.Model;
using System.Threading;
using System.IO;
using GaltaNorEndPointRuntime.Infrastructure;
using GaltaNorEndPointRuntime.Infrastructure.Runtime.Host;
using System.ServiceModel;

namespace GarbeLio.Commands.SimpleCommands
{
	class StopApplicationCommand : CommandBase<OverallViewModel>
	{
		private readonly CultureInfo _translationCulture;
		private const string applicationName = "ZalraVoHost";
		private const string baseAddress = @"net.pipe://localhost/";

		public StopApplicationCommand(CommandBasicArgs<OverallViewModel> basicArgs)
			: base(basicArgs)
		{
			_translationCulture = Thread.CurrentThread.CurrentUICulture;
		}

		public override void Execute(object parameter)
		{
			string hashString = MD5HashCreator.CalculateHash(Directory.GetCurrentDirectory());
			ChannelFactory<IStandaloneRunnerService> pipeFactory = new ChannelFactory<IStandaloneRunnerService>(
				new NetNamedPipeBinding(),
				new EndpointAddress(baseAddress + hashString + "/" + applicationName));

			IStandaloneRunnerService pipeProxy = pipeFactory.CreateChannel();
			try
			{
				pipeProxy.Stop();
				// The factory is closed only after Stop succeeds. On communication or timeout
				// errors it is aborted and the error is swallowed. Any other error aborts it and
				// is rethrown.
				pipeFactory.Close();
			}
			catch (CommunicationException)
			{
				pipeFactory.Abort();
			}
			catch (TimeoutException)
			{
				pipeFactory.Abort();
			}
			catch (Exception)
			{
				pipeFactory.Abort();
				throw;
			}
		}
	}
}
