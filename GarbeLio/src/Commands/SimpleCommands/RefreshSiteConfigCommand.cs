/*
 * Loads the site configuration XML for this machine's endpoint and stores it as text on the view
 * model. On failure it writes an error text to both that field and the endpoint status, then
 * throws.
 */
using System;
using System.Windows.Input;
using GaltaNorBasicTools.Domain;
using GaltaNorBasicTools.Domain.Web;
using GarbeLio.Model;
using GarbeLio.Resources;
using CloudStairsEndPointConfig.ApplicationServices;

namespace GarbeLio.Commands.SimpleCommands
{
	public class RefreshSiteConfigCommand:CommandBase<OverallViewModel>
	{
		private readonly ICommand _refreshDynamicComponents;

		public RefreshSiteConfigCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents) :base(basicArgs)
		{
			_refreshDynamicComponents = refreshDynamicComponents;
		}

		public override void Execute(object parameter)
		{
			try
			{
                EndPointConfig endPointConfig = new EndPointConfig();
				RefreshEndPointSiteConfig(endPointConfig.EndPointId);
			}
			catch (Exception ex)
			{
				_basicArgs.ViewModel.EndPointTextStatus = ex.Message;
				throw;
			}
		}

		private void RefreshEndPointSiteConfig(string endpointId)
		{
			UpdateProgress(Strings.SiteConfigLoadingInProgress);

			var endpointDataModel = new WebEndpointDataRepository();

			string siteConfig = string.Empty;
			try
			{
				// The returned XML is turned into a string with ToString before it is stored.
				siteConfig = endpointDataModel.GetSiteConfigXml(endpointId, true).ToString();
			}
			catch
			{
				_basicArgs.ViewModel.EndpointSiteConfig = Strings.SiteConfigErrorInvalidInfo;
				throw new ApplicationException(Strings.SiteConfigErrorInvalidInfo);
			}

			_basicArgs.ViewModel.EndpointSiteConfig = siteConfig;
		}
	}
}
