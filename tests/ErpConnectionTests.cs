/*
 * Drives the connection view model end to end: screens built by CreateScreen run their commands
 * through Run, which waits for the in-progress flag to fall before the asserts read texts and
 * warning flags. Where a login is needed, SqlServerStub listens on a free loopback port and
 * accepts one user and password, so a wrong password yields its login-failed reply. Saved settings
 * go to the shared TestFolder config, so a later screen's refresh reads what an earlier screen
 * saved.
 */
using System;
using System.Linq;
using System.Windows.Input;
using CloudStairsEndPointConfig.ApplicationServices;
using GarbeLio.Model;
using GarbeLioCommon.Infrastructure.Wpf;
using Stubs.SqlServer;
using telverio.Infrastructure.Wpf;
using telverio.Resources;
using Xunit;

namespace Tests
{
    public class ErpConnectionTests
    {
        private static telverioConnectionViewModel CreateScreen(string sqlServer, string sqlPassword)
        {
            // Written before the screen exists; a test that needs other saved content, as below,
            // writes its config after calling this.
            TestFolder.WriteEndPointConfig("<EndPointId>endpoint</EndPointId>");
            return new telverioConnectionViewModel
            {
                ErpSqlServer = sqlServer,
                ErpSqlUserName = "erp",
                ErpSqlUserPassword = sqlPassword,
                ErpUserName = "operator",
                ErpUserPassword = "operator-password",
                InstallPath = TestFolder.Path
            };
        }

        private static void Run(telverioConnectionViewModel screen, ICommand command)
        {
            command.Execute(null);
            TestFolder.WaitUntil(() => !screen.IsOperationInProgress);
        }

        [Fact]
        public void SavedConnectionIsLoadedBackByTheWindowRefresh()
        {
            var port = TestFolder.FreePort();
            using (new SqlServerStub(port, "erp-login", "secret"))
            {
                // "host,port" is SQL Server's address form, pointing the connection at the stub;
                // the next line swaps in the login name the stub accepts.
                var saved = CreateScreen("127.0.0.1," + port, "secret");
                saved.ErpSqlUserName = "erp-login";
                // An unrelated environment holding another ErpUserName; the reload must still
                // return "operator", so save and load keep to their own entries.
                TestFolder.WriteEndPointConfig("<EndPointId>endpoint</EndPointId><Environment Id=\"other\" Name=\"Other\" Type=\"VBScriptEnvironment\">"
                    + "<Data Key=\"ErpUserName\">other</Data></Environment>");
                Run(saved, saved.SaveErpCommand);
                Assert.False(saved.IsScreenActionWarningStatus);

                var loaded = new telverioConnectionViewModel();
                // A fresh screen loaded through the window's RefreshDataCommand, so the wait is on
                // the window's in-progress flag, not the screen's.
                var window = new OverallViewModel(new object[] { loaded });
                window.RefreshDataCommand.Execute(new IRefreshableScreen[] { loaded });
                TestFolder.WaitUntil(() => !window.IsOperationInProgress);

                Assert.Equal("127.0.0.1," + port, loaded.ErpSqlServer);
                Assert.False(loaded.IsErpSqlWindowsAuth);
                Assert.Equal("erp-login", loaded.ErpSqlUserName);
                Assert.Equal("secret", loaded.ErpSqlUserPassword);
                Assert.Equal("operator", loaded.ErpUserName);
                Assert.Equal("operator-password", loaded.ErpUserPassword);
                Assert.Equal(TestFolder.Path, loaded.InstallPath);
                Assert.Equal(Strings.CompletedEnovaConnectData, loaded.ScreenStatusText);
            }
        }

        [Fact]
        public void ConnectionTestAcceptsOnlyTheRightLogin()
        {
            var port = TestFolder.FreePort();
            using (new SqlServerStub(port, "erp", "secret"))
            {
                var screen = CreateScreen("127.0.0.1," + port, "secret");
                Run(screen, screen.TestErpConnectionCommand);
                Assert.Equal(Strings.SuccessfulConnectToSqlData, screen.ScreenActionText);
                Assert.False(screen.IsScreenActionWarningStatus);

                // Same screen, wrong password: the stub answers with login-failed, which must show
                // as the failure text with a warning.
                screen.ErpSqlUserPassword = "wrong";
                Run(screen, screen.TestErpConnectionCommand);
                Assert.Equal(Strings.UnableConnectToSqlData, screen.ScreenActionText);
                Assert.True(screen.IsScreenActionWarningStatus);
            }
        }

        [Fact]
        public void InstallPathTestFailsOnlyForAMissingFolder()
        {
            var screen = CreateScreen("server", "secret");
            Run(screen, screen.TestErpInstallPathCommand);
            Assert.False(screen.IsScreenActionWarningStatus);

            screen.InstallPath = System.IO.Path.Combine(TestFolder.Path, "missing");
            Run(screen, screen.TestErpInstallPathCommand);
            Assert.Equal(Strings.InstallPathDoesNotExists, screen.ScreenActionText);
            Assert.True(screen.IsScreenActionWarningStatus);
        }

        [Fact]
        public void RefreshStatusSaysIncompleteIncorrectOrComplete()
        {
            var port = TestFolder.FreePort();
            using (new SqlServerStub(port, "erp", "secret"))
            {
                var screen = CreateScreen("", "secret");
                Run(screen, screen.RefreshErpCommand);
                Assert.Equal(Strings.CompleteEnovaConnectData, screen.ScreenStatusText);
                Assert.True(screen.IsScreenWarningStatus);

                // The first screen keeps its empty server throughout; its status moves from
                // incomplete to incorrect to complete only because of what "wrong" and "right"
                // save, so refresh judges the saved settings, not the screen's own fields.
                var wrong = CreateScreen("127.0.0.1," + port, "wrong");
                Run(wrong, wrong.SaveErpCommand);
                Run(screen, screen.RefreshErpCommand);
                Assert.Equal(Strings.CorrectEnovaConnectData, screen.ScreenStatusText);
                Assert.True(screen.IsScreenWarningStatus);

                var right = CreateScreen("127.0.0.1," + port, "secret");
                Run(right, right.SaveErpCommand);
                Run(screen, screen.RefreshErpCommand);
                Assert.Equal(Strings.CompletedEnovaConnectData, screen.ScreenStatusText);
                Assert.False(screen.IsScreenWarningStatus);
            }
        }

        [Fact]
        public void RequiredDataRules()
        {
            // Every required field is filled, so both rules hold; each step below breaks or mends
            // one of them.
            var screen = CreateScreen("server", "secret");
            Assert.True(screen.ServiceAllRequiredDataEntered);

            screen.ErpSqlUserName = "";
            Assert.False(screen.BackendAllRequiredDataEntered);
            screen.IsErpSqlWindowsAuth = true;
            Assert.True(screen.BackendAllRequiredDataEntered);

            screen.InstallPath = " ";
            Assert.False(screen.ServiceAllRequiredDataEntered);
            screen.InstallPath = "C:\\ERP";
            screen.ErpUserName = null;
            Assert.False(screen.ServiceAllRequiredDataEntered);

            // An empty server breaks the backend rule even with Windows login on.
            screen.ErpSqlServer = "";
            Assert.False(screen.BackendAllRequiredDataEntered);
        }

        [Fact]
        public void ReusedSqlEnvironmentKeepsItsStoredLoginUnderWindowsLogin()
        {
            var screen = CreateScreen("new-server", "ignored");
            // Replaces CreateScreen's config with one SQL environment under another id that holds
            // a stored SQL login.
            TestFolder.WriteEndPointConfig("<Environment Id=\"old\" Name=\"Old\" Type=\"MsSqlEnvironment\">"
                + "<ConnectionString>Data Source=old-server;User ID=stored;Password=stored-password</ConnectionString></Environment>");
            screen.IsErpSqlWindowsAuth = true;

            Run(screen, screen.SaveErpCommand);

            // Single demands exactly one SQL environment after the save, so the old one must be
            // reused and renamed rather than joined by a new one; under Windows login its stored
            // user and password stay, and the screen's "erp" and "ignored" are not written.
            var sql = new EndPointConfig().Environments.Configs.Single(c => c.Type == "MsSqlEnvironment");
            Assert.Equal("telverioDbEnv", sql.Id);
            Assert.Equal("new-server", (string)sql.Config.ConnectionStringBuilder.DataSource);
            Assert.True((bool)sql.Config.ConnectionStringBuilder.IntegratedSecurity);
            Assert.Equal("stored", (string)sql.Config.ConnectionStringBuilder.UserID);
            Assert.Equal("stored-password", (string)sql.Config.ConnectionStringBuilder.Password);
        }
    }
}
