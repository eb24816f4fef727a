/*
 * Builds a compound command around a RefreshScopedCustomerIdCommand that shares its arguments and
 * refresh command, and posts the scoped-customer-id loading message once the compound command is
 * constructed.
 */
using System.Windows.Input;
using GarbeLio.Commands.SimpleCommands;
using GarbeLio.Model;
using GarbeLio.Resources;

namespace GarbeLio.Commands.CompoundCommands
{
	class RefreshScopedCustomerIdProcessCommand : CompoundCommand<OverallViewModel>
	{
		public RefreshScopedCustomerIdProcessCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents) :
            base(basicArgs, Strings.Ready, new RefreshScopedCustomerIdCommand(basicArgs, refreshDynamicComponents))
		{
			UpdateProgress(Strings.ScopedCustomerIdLoadingInProgress);
		}
	}
}
