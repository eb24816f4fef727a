/*
 * Tests for OverallViewModel that each write an endpoint config into the shared test folder, build
 * a view model from it, run one command and check the resulting properties, registry value or
 * started process. Commands that finish in the background are followed by TestFolder.WaitUntil,
 * which polls a property for up to 30 seconds before asserting. The web service tests run an
 * EndpointWebServiceStub on a free loopback port and put its address into the config.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarbeLio.Model;
using GarbeLio.Resources;
using Microsoft.Win32;
using Stubs.EndpointWebService;
using Xunit;

namespace Tests
{
    public class OverallViewModelTests
    {
        private const string EndPointId = "4f2c9a10-77b1-4e0e-9d3a-5b1e2f6c8d90";

        internal static OverallViewModel CreateViewModel(string address = "http://127.0.0.1:1/")
        {
            // The id and certificate written here are what the refresh tests expect back, and the
            // address goes into WebService/Address, which the web service tests point at their
            // stub.
            TestFolder.WriteEndPointConfig("<EndPointId>" + EndPointId + "</EndPointId><EndPointCertificate>CERT-DATA</EndPointCertificate>"
                + "<WebService><Address>" + address + "</Address></WebService>");
            return new OverallViewModel(new object[0]);
        }

        [Fact]
        public void RefreshShowsMaskedIdAndCertificate()
        {
            var viewModel = CreateViewModel();

            viewModel.RefreshDataCommand.Execute(null);
            TestFolder.WaitUntil(() => !viewModel.IsOperationInProgress);

            // The expected text keeps the first and last four characters of EndPointId and masks
            // everything between them with asterisks.
            Assert.Equal("4f2c****************************8d90", viewModel.EndPointId);
            Assert.Equal("CERT-DATA", viewModel.EndPointCertificate);
            // The ready text is asserted only after the wait, so it is the status left once the
            // refresh has finished.
            Assert.Equal(Strings.Ready, viewModel.ScreenActionText);
        }

        [Fact]
        public void RefreshLoadsSiteConfigAndScopedCustomerIdFromTheWebService()
        {
            var data = Directory.CreateDirectory(Path.Combine(TestFolder.Path, "webservice", EndPointId)).FullName;
            File.WriteAllText(Path.Combine(data, "siteconfig"), "<Site><Shop>main</Shop></Site>");
            File.WriteAllText(Path.Combine(data, "scopedcustomerid"), "customer-42");
            var port = TestFolder.FreePort();
            // The stub gets the webservice folder, under which each file sits in a subfolder named
            // by the endpoint id, so this endpoint finds both files.
            using (new EndpointWebServiceStub(port, Path.GetDirectoryName(data)))
            {
                var viewModel = CreateViewModel("http://127.0.0.1:" + port + "/");

                viewModel.RefreshSiteConfigCommand.Execute(null);
                TestFolder.WaitUntil(() => viewModel.EndpointSiteConfig != null);
                viewModel.RefreshScopedCustomerIdCommand.Execute(null);
                TestFolder.WaitUntil(() => viewModel.EndpointScopedCustomerId != null);

                // The stored XML was written on one line; the expected value is indented by two
                // spaces with platform newlines, so the view model's result is compared in that
                // reformatted shape.
                Assert.Equal("<Site>\r\n  <Shop>main</Shop>\r\n</Site>".Replace("\r\n", System.Environment.NewLine), viewModel.EndpointSiteConfig);
                Assert.Equal("customer-42", viewModel.EndpointScopedCustomerId);
            }
        }

        [Fact]
        public void EndpointUnknownToTheWebServiceGivesTheErrorTexts()
        {
            var port = TestFolder.FreePort();
            // The stub serves an empty folder, so this endpoint id matches no files and both
            // refreshes end with their error texts.
            using (new EndpointWebServiceStub(port, Directory.CreateDirectory(Path.Combine(TestFolder.Path, "empty")).FullName))
            {
                var viewModel = CreateViewModel("http://127.0.0.1:" + port + "/");

                viewModel.RefreshSiteConfigCommand.Execute(null);
                TestFolder.WaitUntil(() => viewModel.IsScreenActionWarningStatus);
                Assert.Equal(Strings.SiteConfigErrorInvalidInfo, viewModel.EndpointSiteConfig);
                Assert.Equal(Strings.SiteConfigErrorInvalidInfo, viewModel.EndPointTextStatus);

                viewModel.RefreshScopedCustomerIdCommand.Execute(null);
                // Waiting for the warning flag alone is not enough, because it may still be set
                // from the site config refresh above.
                TestFolder.WaitUntil(() => viewModel.EndpointScopedCustomerId != null && viewModel.IsScreenActionWarningStatus);
                Assert.Equal(Strings.ScopedCustomerIdErrorInfo, viewModel.EndpointScopedCustomerId);
                Assert.Equal(Strings.ScopedCustomerIdErrorInfo, viewModel.ActionTextStatus);
            }
        }

        [Fact]
        public void ServiceStatusInAppModeSaysRunningAsApp()
        {
            var viewModel = CreateViewModel();
            viewModel.IsStartAsAppChecked = true;

            // No wait follows, so the asserted status is expected as soon as Execute returns.
            viewModel.RefreshServiceStatusCommand.Execute(null);

            Assert.Equal(Strings.RunningAsApp, viewModel.CurrentServiceStatusUI);
            Assert.Equal("", viewModel.ServiceStartupUserUI);
        }

        [Fact]
        public void SaveStartupModeAddsAndRemovesTheRunEntry()
        {
            var viewModel = CreateViewModel();
            const string runKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run";

            viewModel.IsRunAtStartupChecked = true;
            viewModel.SaveStartupModeCommand.Execute(null);
            // The Run value is the quoted path of ZalraVo.exe in the test folder, which is also
            // the current directory.
            Assert.Equal("\"" + TestFolder.Path + @"\ZalraVo.exe" + "\"", Registry.GetValue(runKey, viewModel.DisplayProductName, null));

            viewModel.IsRunAtStartupChecked = false;
            viewModel.SaveStartupModeCommand.Execute(null);
            // Registry.GetValue returns the given default, null here, when the value no longer
            // exists, so this confirms the entry was deleted.
            Assert.Null(Registry.GetValue(runKey, viewModel.DisplayProductName, null));
        }

        [Fact]
        public void RunApplicationStartsTheIntegratorFromTheCurrentDirectory()
        {
            var viewModel = CreateViewModel();
            var binaries = System.AppDomain.CurrentDomain.BaseDirectory;
            // The command starts the program from the current directory, so both executables are
            // copied there from the test binaries.
            foreach (var file in new[] { "ZalraVo.exe", "GarvaTixInfrastructure.exe" })
            {
                File.Copy(Path.Combine(binaries, file), Path.Combine(TestFolder.Path, file), true);
            }

            viewModel.RunApplicationCommand.Execute(null);
            try
            {
                TestFolder.WaitUntil(() => IntegratorProcesses().Any());
            }
            finally
            {
                // Killing in finally stops started processes from outliving the test, even when
                // the wait's assertion fails.
                foreach (var process in IntegratorProcesses())
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Mono runs the integrator as mono-sgen, so its process is found by its command line.
        /// </summary>
        private static IEnumerable<Process> IntegratorProcesses()
        {
            return Process.GetProcesses().Where(process =>
            {
                var commandLine = "/proc/" + process.Id + "/cmdline";
                return File.Exists(commandLine) && File.ReadAllText(commandLine).Contains(TestFolder.Path + @"\ZalraVo.exe");
            }).ToList();
        }
    }
}
