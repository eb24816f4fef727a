/*
 * Verifies that the install path in the connection view model names an existing directory,
 * throwing ApplicationException if not; success reports nothing.
 */
using GarbeLio.Commands;
using telverio.Infrastructure.Wpf;
using telverio.Resources;
using System;
using System.IO;

namespace telverio.Infrastructure.Commands
{
    public class TestInstallPathCommand : CommandBase<telverioConnectionViewModel>
    {
        public TestInstallPathCommand(CommandBasicArgs<telverioConnectionViewModel> basicArgs)
            : base(basicArgs)
        { }

        public override void Execute(object parameter)
        {
            // Directory.Exists also returns false for a file path or an empty path.
            if (!Directory.Exists(ViewModel.InstallPath))
            {
                throw new ApplicationException(Strings.InstallPathDoesNotExists);
            }
        }
    }
}
