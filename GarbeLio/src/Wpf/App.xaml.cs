using System.Windows;
using GarbeLio.Model;
using GarbeLioCommon.Infrastructure.Wpf;
using telverio.Infrastructure.Wpf;

namespace GarbeLio.Wpf
{
    // Interaction logic for App.xaml
    public partial class App : Application
    {
        /// <summary>
        /// Builds the ERP connection screen and the window around it, then loads them both.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var erpConnection = new telverioConnectionViewModel();
            var overall = new OverallViewModel(new object[] { erpConnection });
            var screens = new IRefreshableScreen[] { erpConnection };
            new MainWindow(overall, erpConnection, screens).Show();
            overall.RefreshDataCommand.Execute(screens);
            overall.RefreshServiceStatusCommand.Execute(null);
        }
    }
}
