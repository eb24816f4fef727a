/*
 * Refreshes the overall view in two steps: it first runs the injected dynamic-components command,
 * then reads the endpoint configuration and puts a masked endpoint id and the certificate into the
 * view model. The two steps are guarded separately, so only the second can make the command fail.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using CloudStairsEndPointConfig.ApplicationServices;
using GaltaNorBasicTools.Domain.Security;
using GarbeLio.Model;
using GarbeLio.Resources;

namespace GarbeLio.Commands
{
    class RefreshDataCommand : CommandBase<OverallViewModel>
    {
        private readonly ICommand _refreshDynamicComponents;

        public RefreshDataCommand(CommandBasicArgs<OverallViewModel> basicArgs, ICommand refreshDynamicComponents)
            : base(basicArgs)
        {
            _refreshDynamicComponents = refreshDynamicComponents;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // A failure here is only traced, so the endpoint id below is still refreshed.
                _refreshDynamicComponents.Execute(parameter);
            }
            catch (Exception e)
            {
                
                Trace.TraceError(e.ToString());

            }

            try
            {
                RefreshEndPointId();
            }
            catch (Exception e)
            {
                // The message is shown to the user before the same exception goes on to the
                // caller.
                ViewModel.EndPointTextStatus = e.Message;
                throw;
            }

        }


        private void RefreshEndPointId()
        {
            UpdateProgress(Strings.GettingIntegratorID);
            var endPointConfig = new EndPointConfig();
            ViewModel.EndPointId = StringMask.MaskString(endPointConfig.EndPointId);
            ViewModel.EndPointCertificate = endPointConfig.EndPointCertificate;
        }
    }
}
