/*
 * Starts ZalraVo.exe from the current working directory as a separate process and keeps the
 * returned Process.
 */
using System;
using System.Globalization;
using GarbeLio.Model;
using System.Threading;
using System.Diagnostics;

namespace GarbeLio.Commands.SimpleCommands
{
	class RunApplicationCommand : CommandBase<OverallViewModel>
	{
		private readonly CultureInfo _translationCulture;
		private const string directoryEnd = @"\ZalraVo.exe";
		private Process appProc;

		public RunApplicationCommand(CommandBasicArgs<OverallViewModel> basicArgs)
			: base(basicArgs)
		{
			_translationCulture = Thread.CurrentThread.CurrentUICulture;
		}

		public override void Execute(object parameter)
		{
			// The constructor argument becomes FileName, which the next line replaces with the
			// full exe path.
			ProcessStartInfo startInfo = new ProcessStartInfo(Environment.CurrentDirectory);
			// Example: a working directory of C:\App gives C:\App\ZalraVo.exe.
			startInfo.FileName = Environment.CurrentDirectory + directoryEnd;
			appProc = Process.Start(startInfo);
		}
	}
}
