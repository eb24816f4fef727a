/*
 * Builds a compound command around a RefreshSiteConfigCommand that shares its arguments and
 * refresh command, and posts the site-config loading message once the compound command is
 * constructed.
 */
using System.Windows.Input;
using GarbeLio.Commands.SimpleCommands;
using GarbeLio.Model;
using GarbeLio.Resources;

namespace GarbeLio.Commands.CompoundCommands
{
	public class RefreshSiteConfigProcessCommand : CompoundCommand<OverallViewModel>
	{
		public RefreshSiteConfigProcessCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents) :
            base(basicArgs, Strings.Ready, new RefreshSiteConfigCommand(basicArgs, refreshDynamicComponents))
		{
			UpdateProgress(Strings.SiteConfigLoadingInProgress);
		}
	}
}
