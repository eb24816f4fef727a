/*
 * Sets the view model's two service status texts. In app mode it shows RunningAsApp with an empty
 * startup user and queries nothing. Otherwise it builds the service name from the product name,
 * the entry assembly path and the domain system names, then reads the configured startup account
 * and, when the service runs, the account that owns its process. Any exception inside the try is
 * traced and turns both texts into ErrorOccured.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using GarbeLio.WinApi;
using GarbeLio.Model;
using GarbeLio.Resources;

namespace GarbeLio.Commands
{
    class RefreshServiceStatusCommand : CommandBase<OverallViewModel>
    {
        public RefreshServiceStatusCommand(CommandBasicArgs<OverallViewModel> basicArgs)
            : base(basicArgs)
        {
        }

        public override void Execute(object parameter)
        {
            if (ViewModel.IsStartAsAppChecked)
            {
                ViewModel.CurrentServiceStatusUI = Strings.RunningAsApp;
                ViewModel.ServiceStartupUserUI = "";
                return;
            }
            // The builder is passed to WindowsServices as its name provider, and that constructor
            // throws on an empty name; it runs before the try block, so such an error reaches the
            // caller.
            var builder = new WindowsServiceNameBuilder(_basicArgs.ViewModel.DisplayProductName, Assembly.GetEntryAssembly().Location, _basicArgs.ViewModel.DomainSystemNames.ToArray());

            var serviceInfo = new WindowsServices(builder);
            var serviceUserOnStartUI = "";
            var serviceStartUser = Strings.NoService;
            try
            {
                serviceStartUser = serviceInfo.GetServiceStartupUserName();
                _basicArgs.UpdateProgres(Strings.GettingStartUser);
                if (serviceInfo.IsRunning)
                {
                    _basicArgs.UpdateProgres(Strings.GettingServiceProcessUser);
                    var serviceUser = serviceInfo.GetProcessServiceUser();
                    
                    // GetProcessUser returns an empty string when no process matched the service's
                    // pid, which is shown as a started service without user info.
                    if (!string.IsNullOrWhiteSpace(serviceUser))
                    {
                        serviceUserOnStartUI = string.Format(Strings.ServiceIsStartedAs, serviceUser);
                    }
                    else
                    {
                        serviceUserOnStartUI = Strings.ServiceIsStartedNoUserInfo;
                    }
                    
                }
                else
                {
                    serviceUserOnStartUI = Strings.ServiceIsStopped;
                }
                _basicArgs.UpdateProgres(Strings.Ready);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                serviceUserOnStartUI = Strings.ErrorOccured;
                serviceStartUser = Strings.ErrorOccured;
            }
            // Both texts are written after the try, so the success path and the error path reach
            // the view model the same way.
            ViewModel.CurrentServiceStatusUI = serviceUserOnStartUI;
            ViewModel.ServiceStartupUserUI = serviceStartUser;
        }
    }
}
