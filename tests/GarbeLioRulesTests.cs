/*
 * Pins small GarbeLio rules with direct calls on fixed inputs and exact expected values. The
 * config test deletes and recreates a file under TestFolder; the last two build commands and read
 * what they report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GaltaNorBasicTools.Domain.Security;
using GaltaNorEndPointRuntime.Infrastructure;
using GarbeLio.Commands;
using GarbeLio.Helpers;
using GarbeLio.Resources;
using GarbeLio.WinApi;
using GarbeLioCommon.Infrastructure.Commands;
using GarbeLio.Wpf.Screens;
using telverio.Infrastructure.Wpf;
using Xunit;

namespace Tests
{
    public class GarbeLioRulesTests
    {
        [Fact]
        public void FirstReadOfStandaloneAppConfigWritesBothOptionsOn()
        {
            var file = Path.Combine(TestFolder.Path, "Config", "StandaloneAppConfig.xml");
            // Deleting first forces ReadConfig down its no-file path, which must create the file
            // with both options on.
            File.Delete(file);

            var config = StandaloneAppConfig.ReadConfig();

            Assert.True(config.AppAsDefault);
            Assert.True(config.RunAtStartup);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void NormalizeAccountNameMapsSystemLocalAndEmptyNames()
        {
            var services = new WindowsServices(new WindowsServiceNameBuilder("Product", "path", new[] { "ERP" }));

            // "LocalSystem" and lower-case "system" both map to SYSTEM, "." becomes this machine's
            // name, a bare backslash or empty name gives UnknownUser, and a domain name passes
            // unchanged.
            Assert.Equal(@"NT AUTHORITY\SYSTEM", services.NormalizeAccountName("LocalSystem"));
            Assert.Equal(@"NT AUTHORITY\SYSTEM", services.NormalizeAccountName("system"));
            Assert.Equal(Environment.MachineName + @"\bob", services.NormalizeAccountName(@".\bob"));
            Assert.Equal(Strings.UnknownUser, services.NormalizeAccountName(@"\"));
            Assert.Equal(Strings.UnknownUser, services.NormalizeAccountName(""));
            Assert.Equal(@"CORP\bob", services.NormalizeAccountName(@"CORP\bob"));
        }

        [Fact]
        public void FrameRaisesTheDerivedPropertiesWhenTheScreenChangesItsFlags()
        {
            var screen = new telverioConnectionViewModel();
            var frame = new ItemViewModel(screen);
            var raised = new List<string>();
            frame.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            screen.IsOperationInProgress = true;
            screen.IsScreenWarningStatus = true;

            // The expected list fixes the order too: each screen flag is relayed under its own
            // name first, then the frame's derived names follow.
            Assert.Equal(new[] { "IsOperationInProgress", "IsNoOperationInProgres", "IsScreenWarningStatus", "ScreenWarningVisibility", "ScreenOkVisibility" }, raised);
        }

        [Fact]
        public void HresultFromWin32SetsFailureAndFacilityOnlyForPositiveCodes()
        {
            // For a positive code the result is the failure bit and facility 7 over the code, so
            // 0x80070430 holds code 0x430 in its low 16 bits; zero and negative values come back
            // unchanged.
            Assert.Equal(unchecked((int)0x80070430), WindowsServices.HRESULT_FROM_WIN32(WindowsServices.ERROR_SERVICE_MARKED_FOR_DELETE));
            Assert.Equal(0, WindowsServices.HRESULT_FROM_WIN32(0));
            Assert.Equal(-5, WindowsServices.HRESULT_FROM_WIN32(-5));
        }

        [Fact]
        public void ServiceNameJoinsProductSystemsAndPathHash()
        {
            var name = new WindowsServiceNameBuilder("Product", @"C:\A\GarbeLio.exe", new[] { "ERP", "Shop" }).ServiceName;

            // The hash of the full executable path ends the name, so the same product and systems
            // in another folder get another service name.
            Assert.Equal("Product_ERP_Shop_" + MD5HashCreator.CalculateHash(@"C:\A\GarbeLio.exe"), name);
            Assert.NotEqual(name, new WindowsServiceNameBuilder("Product", @"C:\B\GarbeLio.exe", new[] { "ERP", "Shop" }).ServiceName);
        }

        [Fact]
        public void MaskStringKeepsOnlyTheEnds()
        {
            // Ten characters keep four at each end and mask the middle two; eight are masked
            // entirely.
            Assert.Equal("1234**7890", StringMask.MaskString("1234567890"));
            Assert.Equal("********", StringMask.MaskString("12345678"));
            Assert.Null(StringMask.MaskString(null));
        }

        [Fact]
        public void CompoundCommandRunsInOrderThenReportsCompletionAndStopsAtAFailure()
        {
            var log = new List<string>();
            var args = new CommandBasicArgs<object>(null, text => log.Add("progress " + text));

            // Children run in order with the same parameter, and the completion text goes through
            // the args callback only after the last one.
            new CompoundCommand<object>(args, "done", new RelayCommand(p => log.Add("first " + p)), new RelayCommand(p => log.Add("second " + p))).Execute("x");
            Assert.Equal(new[] { "first x", "second x", "progress done" }, log);

            log.Clear();
            // A throwing first child stops the chain: the exception reaches the caller, the second
            // child never runs and no completion text is logged.
            var failing = new CompoundCommand<object>(args, "done", new RelayCommand(_ => throw new InvalidOperationException()), new RelayCommand(_ => log.Add("second")));
            Assert.Throws<InvalidOperationException>(() => failing.Execute(null));
            Assert.Empty(log);
        }

        [Fact]
        public void ProcessingCommandShowsAFailureAsWarningActionText()
        {
            var viewModel = OverallViewModelTests.CreateViewModel();
            var command = new BackroundProcessingCommand(viewModel, "", new RelayCommand(_ => throw new ApplicationException("boom")));

            // Execute must not throw here; the exception's message becomes the action text and
            // sets both action warning flags.
            command.Execute(null);
            TestFolder.WaitUntil(() => !viewModel.IsOperationInProgress);

            Assert.Equal("boom", viewModel.ScreenActionText);
            Assert.True(viewModel.IsScreenActionWarningStatus);
            Assert.True(viewModel.IsActionWarningStatus);
        }
    }
}
