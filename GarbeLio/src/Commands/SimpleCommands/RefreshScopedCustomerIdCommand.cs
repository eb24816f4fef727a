/*
 * Reads the scoped customer id for this machine's configured endpoint and writes it to the view
 * model. On failure it writes an error text to both the id field and the endpoint status, then
 * throws.
 */
using System;
using System.Windows.Input;
using GaltaNorBasicTools.Domain.Web;
using GarbeLio.Model;
using GarbeLio.Resources;
using CloudStairsEndPointConfig.ApplicationServices;

namespace GarbeLio.Commands.SimpleCommands
{
	public class RefreshScopedCustomerIdCommand : CommandBase<OverallViewModel>
	{
		private readonly ICommand _refreshDynamicComponents;

		public RefreshScopedCustomerIdCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents)
			: base(basicArgs)
		{
			_refreshDynamicComponents = refreshDynamicComponents;
		}

		public override void Execute(object parameter)
		{
			try
			{
				EndPointConfig endPointConfig = new EndPointConfig();
				RefreshEndPointScopedCustomerId(endPointConfig.EndPointId);
			}
			catch (Exception ex)
			{
				// This also catches the ApplicationException thrown below, so its message becomes
				// the status text before it is rethrown.
				_basicArgs.ViewModel.EndPointTextStatus = ex.Message;
				throw;
			}
		}

		private void RefreshEndPointScopedCustomerId(string endpointId)
		{
			UpdateProgress(Strings.ScopedCustomerIdLoadingInProgress);

			var endpointDataModel = new WebEndpointDataRepository();

			string scopedCustomerId = string.Empty;
			try
			{
				scopedCustomerId = endpointDataModel.GetScopedCustomerId(endpointId);
			}
			catch (Exception)
			{
				// The error text replaces the displayed id before the lookup exception is swapped
				// for one carrying that same text.
				_basicArgs.ViewModel.EndpointScopedCustomerId = Strings.ScopedCustomerIdErrorInfo;
				throw new ApplicationException(Strings.ScopedCustomerIdErrorInfo);
			}

			_basicArgs.ViewModel.EndpointScopedCustomerId = scopedCustomerId;
		}
	}
}
