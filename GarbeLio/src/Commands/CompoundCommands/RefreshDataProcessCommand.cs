/*
 * Builds a compound command around a RefreshDataCommand that shares its arguments and refresh
 * command, and posts the config-refresh progress message once the compound command is constructed.
 */
using System.Windows.Input;
using GarbeLio.Commands.SimpleCommands;
using GarbeLio.Model;
using GarbeLio.Resources;

namespace GarbeLio.Commands.CompoundCommands
{
    class RefreshDataProcessCommand : CompoundCommand<OverallViewModel>
    {
        public RefreshDataProcessCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents)
            : base(basicArgs, Strings.Ready, new RefreshDataCommand(basicArgs, refreshDynamicComponents))
        {
            UpdateProgress(Strings.RefreshConfigData);
        }
    }
}
