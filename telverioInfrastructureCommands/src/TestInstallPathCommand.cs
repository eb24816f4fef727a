using GarbeLio.Commands;
using telverio.Infrastructure.Wpf;
using System;
using System.IO;

namespace telverio.Infrastructure.Commands
{
    public class TestInstallPathCommand : CommandBase<telverio.Infrastructure.Wpf.telverioConnectionViewModel>
    {
        public TestInstallPathCommand(GarbeLio.Commands.CommandBasicArgs<telverio.Infrastructure.Wpf.telverioConnectionViewModel> basicArgs)
            : base(basicArgs)
        { }

        /// <summary>
        /// Success is silent; only failure is signalled, by the exception.
        /// </summary>
        public override void Execute(object parameter)
        {
            // A missing, empty or null path makes Exists return false, so all of these are
            // reported as a folder that does not exist.
            if (!System.IO.Directory.Exists(ViewModel.InstallPath))
            {
                throw new ApplicationException(telverio.Resources.Strings.InstallPathDoesNotExists);
            }
        }
    }
}
