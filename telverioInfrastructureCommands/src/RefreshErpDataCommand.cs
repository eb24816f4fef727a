/*
 * Loads ERP connection settings from the endpoint configuration into the view model, then tests
 * the backend connection and shows the outcome as status text and a warning flag. Execute fills
 * the fields first, so the test runs only after they are loaded. Any exception is shown in
 * ScreenStatusText and then rethrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GarbeLio.Commands;
using CloudStairsEndPointConfig.ApplicationServices;
using CloudStairsEndPointConfig.Model.Environments.Configs;
using telverio.Infrastructure.Wpf;
using telverio.Resources;

namespace telverio.Infrastructure.Commands
{
	internal class RefreshErpDataCommand : CommandBase<telverioConnectionViewModel>
	{
		public RefreshErpDataCommand(CommandBasicArgs<telverioConnectionViewModel> basicArgs) : base(basicArgs) { }

		public override void Execute(object parameter)
		{
			try
			{
				RefreshErpConnections();
				RefreshErpConnectionsStatus();
			}
			catch (Exception exception)
			{
				ViewModel.ScreenStatusText = exception.Message;
				throw;
			}
		}

		private void RefreshErpConnectionsStatus()
		{
			ViewModel.ScreenActionText = Strings.RefreshCompanyData;
			ViewModel.IsScreenWarningStatus = !ViewModel.SaveErpCommand.CanExecute(null);
			var statusText = Strings.CompleteEnovaConnectData;
			var warning = true;
			try
			{
				var testErpConnectionCommand = new TestErpBackendConnectionCommand(_basicArgs);
				// If the test cannot run, the finally block shows CompleteEnovaConnectData with
				// the warning left on.
				if (!testErpConnectionCommand.CanExecute(null))
					return;
				try
				{
					testErpConnectionCommand.Execute(null);
				}
				catch (Exception ex)
				{
					// A failed test is logged, and the status asks for the data to be corrected,
					// with the warning still on.
					Trace.TraceError(ex.ToString());
					statusText = Strings.CorrectEnovaConnectData;
					return;
				}
				statusText = Strings.CompletedEnovaConnectData;
				warning = false;
			}
			finally
			{
				// The finally block runs on every exit, including the early returns, so status and
				// warning always reflect the path taken.
				ViewModel.ScreenStatusText = statusText;
				ViewModel.IsScreenWarningStatus = warning;
			}
		}

		private void RefreshErpConnections()
		{
			var endPointConfig = new EndPointConfig();

			const string sqlEnvType = "MsSqlEnvironment";
			const string vbsEnvType = "VBScriptEnvironment";

			// Only the first SQL environment is read, and of the VBScript ones only DefaultVBScriptEnv,
			// the one the persist command writes to.
			var sqlEnv = endPointConfig.Environments.Configs.Where(env => env.Type == sqlEnvType).FirstOrDefault();
			// With no SQL environment, the SQL fields keep their current values.
			if (sqlEnv != null)
			{
				var sqlEnvConfig = sqlEnv.Config;
				ViewModel.ErpSqlServer = sqlEnvConfig.ConnectionStringBuilder.DataSource;
				ViewModel.ErpCompanyName = sqlEnvConfig.ConnectionStringBuilder.InitialCatalog;
				ViewModel.IsErpSqlWindowsAuth = sqlEnvConfig.ConnectionStringBuilder.IntegratedSecurity;
				// Credentials are read only for SQL authentication; under integrated security the
				// existing user name and password stay as they are.
				if (!ViewModel.IsErpSqlWindowsAuth)
				{
					ViewModel.ErpSqlUserName = sqlEnvConfig.ConnectionStringBuilder.UserID;
					ViewModel.ErpSqlUserPassword = sqlEnvConfig.ConnectionStringBuilder.Password;
				}
			}
			
			var vbsEnv = endPointConfig.Environments.Configs.Where(env => env.Type == vbsEnvType && env.Id == "DefaultVBScriptEnv").FirstOrDefault();
			object erpUserName = null, erpUserPassword = null, installPath = null;
			if (vbsEnv != null)
			{
				var vbsEnvConfig = vbsEnv.Config;
				// Each key sets its property only when present; a null value becomes an empty
				// string.
				if (vbsEnvConfig.Data.TryGetValue("ErpUserName", out erpUserName))
					ViewModel.ErpUserName = (erpUserName ?? "").ToString();

				if (vbsEnvConfig.Data.TryGetValue("ErpUserPassword", out erpUserPassword))
					ViewModel.ErpUserPassword = (erpUserPassword ?? "").ToString();

				if (vbsEnvConfig.Data.TryGetValue("InstallPath", out installPath))
					ViewModel.InstallPath = (installPath ?? "").ToString();
			}
		}
	}
}
