/*
 * Copies the ERP connection settings from the bound view model into two endpoint environment
 * configurations, one for SQL Server and one for the VBScript runtime, and saves each. Execute
 * builds a fresh EndPointConfig root, then finds or creates each environment config, overwrites
 * its identity and settings, and saves it. CanExecute enables the command only once the view model
 * reports all required data entered.
 */
using System.Linq;
using GarbeLio.Commands;
using CloudStairsEndPointConfig.ApplicationServices;
using CloudStairsEndPointConfig.Model;
using CloudStairsEndPointConfig.Model.Environments.Types;
using CloudStairsEndPointConfig.Model.WebService;
using telverio.Infrastructure.Wpf;
using telverio.Resources;

namespace telverio.Infrastructure.Commands
{
    public class PersistErpConnectionCommand : CommandBase<telverioConnectionViewModel>
    {
        public PersistErpConnectionCommand(CommandBasicArgs<telverioConnectionViewModel> basicArgs) : base(basicArgs)
        {
        }

        public override void Execute(object parameter)
        {
            var root = new EndPointConfig();
            const string sqlEnvType = "MsSqlEnvironment";
            const string vbsEnvType = "VBScriptEnvironment";

            // telverio Db SQL Connection
            var env = root.Environments.Configs.Where(c => c.Type == sqlEnvType).FirstOrDefault();
            UpdateProgress(Strings.CreateEnovaDataEnvironment);
            // Reuses the first MsSqlEnvironment config whatever its Id and renames it to
            // telverioDbEnv. When none exists, a new one is made; First throws if that type is not
            // registered.
            if (env == null)
                env = root.Environments.Types.Where(t => t.Type == sqlEnvType).First().NewOnPremisesConfig();

            env.Id = "telverioDbEnv";
            env.Name = "telverio Database";
            // Config is read through dynamic, so ConnectionStringBuilder and its properties are
            // resolved only at run time, and a missing member throws a RuntimeBinderException
            // then.
            dynamic envConfig = env.Config;
            envConfig.ConnectionStringBuilder.DataSource = ViewModel.ErpSqlServer;
            envConfig.ConnectionStringBuilder.IntegratedSecurity = ViewModel.IsErpSqlWindowsAuth;

            // Reads back the flag just set; with Windows authentication the stored user and
            // password are left as they were in a reused config.
            if (!envConfig.ConnectionStringBuilder.IntegratedSecurity)
            {
                envConfig.ConnectionStringBuilder.UserID = ViewModel.ErpSqlUserName;
                envConfig.ConnectionStringBuilder.Password = ViewModel.ErpSqlUserPassword;
            }

            // Saved before the VBScript step runs, so if that step throws, the SQL changes stay
            // persisted.
            env.Save();

            // telverio Db VBS RE Connection
            var vbsDefaultRuntimeEnv = root.Environments.Configs.FirstOrDefault(c => c.Type == vbsEnvType && c.Id == "DefaultVBScriptEnv");
            // Unlike the SQL lookup, this matches on both type and Id, so a VBScript config with
            // another Id is ignored and a new one is created.
            if (vbsDefaultRuntimeEnv == null) 
                vbsDefaultRuntimeEnv = root.Environments.Types.Where(t => t.Type == vbsEnvType).First().NewOnPremisesConfig();
            
            vbsDefaultRuntimeEnv.Id = "DefaultVBScriptEnv"; /* needs to be the same as the instance name */
            vbsDefaultRuntimeEnv.Name = "Generic VBS Runtime Environment";
            dynamic vbsEnvConfig = vbsDefaultRuntimeEnv.Config;
            vbsEnvConfig.Data["ErpUserName"] = ViewModel.ErpUserName;
            vbsEnvConfig.Data["ErpUserPassword"] = ViewModel.ErpUserPassword;
            // The SQL credentials are written whatever the authentication mode, so they are stored
            // even when Windows authentication is on.
            vbsEnvConfig.Data["ErpSqlWindowsAuth"] = ViewModel.IsErpSqlWindowsAuth;
            vbsEnvConfig.Data["ErpSqlUserName"] = ViewModel.ErpSqlUserName; /* if not using windows auth */
            vbsEnvConfig.Data["ErpSqlUserPassword"] = ViewModel.ErpSqlUserPassword; /* if not using windows auth */
            vbsEnvConfig.Data["ErpSqlServer"] = ViewModel.ErpSqlServer;
            vbsEnvConfig.Data["InstallPath"] = ViewModel.InstallPath;
            vbsDefaultRuntimeEnv.Save();
        }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.ServiceAllRequiredDataEntered;
        }
    }
}
