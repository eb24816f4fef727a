/*
 * Checks that the ERP SQL Server set in the connection view model can be reached, by building a
 * connection string from its fields and opening then closing one connection. Progress is reported
 * before and after the attempt. Any failure is traced and rethrown as ApplicationException with
 * the original as inner exception.
 */
using GarbeLio.Commands;
using telverio.Infrastructure.Wpf;
using telverio.Resources;
using System;
using System.Data.SqlClient;
using System.Diagnostics;

namespace telverio.Infrastructure.Commands
{
    public class TestErpBackendConnectionCommand : CommandBase<telverioConnectionViewModel>
    {
        public TestErpBackendConnectionCommand(CommandBasicArgs<telverioConnectionViewModel> basicArgs)
            : base(basicArgs)
        { }

        public override void Execute(object parameter)
        {
            UpdateProgress(Strings.EnovaConnectionTest);

            //utwórz parametry połączenia
            var connectionString = new SqlConnectionStringBuilder();
            connectionString.DataSource = ViewModel.ErpSqlServer;
            // Seconds, so an unreachable server fails after about half a minute.
            connectionString.ConnectTimeout = 30;

            // Windows authentication uses the current process identity, so user name and password
            // are ignored.
            if (ViewModel.IsErpSqlWindowsAuth)
            {
                connectionString.IntegratedSecurity = true;
            }
            else
            {
                connectionString.UserID = ViewModel.ErpSqlUserName;
                connectionString.Password = ViewModel.ErpSqlUserPassword;
            }

            try
            {
                // No database is set, so only server reachability and login are tested.
                using (var connection = new SqlConnection(connectionString.ToString()))
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw new ApplicationException(Strings.UnableConnectToSqlData, ex);
            }

            UpdateProgress(Strings.SuccessfulConnectToSqlData);
        }

        public override bool CanExecute(object parameter)
        {
            // The command is enabled only once the view model reports all backend data entered.
            return ViewModel.BackendAllRequiredDataEntered;
        }
    }
}
