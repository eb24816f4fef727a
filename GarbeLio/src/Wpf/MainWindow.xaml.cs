/*
 * Builds the main window with an OverallViewModel as its data context, places the ERP connection
 * screen, framed by ItemFrame, in ErpConnectionHost, and keeps the refreshable screens for the
 * refresh command. Its handlers show the view model's certificate or site configuration in a modal
 * dialog and copy the password box's text into the view model.
 */
using System.Collections.Generic;
using System.Windows;
using GarbeLio.Model;
using GarbeLio.Wpf.Screens;
using GarbeLioCommon.Infrastructure.Wpf;
using telverio.Infrastructure.Wpf;

namespace GarbeLio.Wpf
{
    // Interaction logic for MainWindow.xaml
    public partial class MainWindow : Window
    {
        public MainWindow(OverallViewModel viewModel, telverioConnectionViewModel erpConnection, IEnumerable<IRefreshableScreen> screens)
        {
            InitializeComponent();
            Screens = screens;
            DataContext = viewModel;
            ErpConnectionHost.Content = new ItemFrame(new ErpConnectionScreen { DataContext = erpConnection });
        }

        /// <summary>
        /// The refresh command's parameter.
        /// </summary>
        public IEnumerable<IRefreshableScreen> Screens { get; }

        private OverallViewModel ViewModel
        {
            get { return (OverallViewModel)DataContext; }
        }

        private void ShowCertificate_Click(object sender, RoutedEventArgs e)
        {
            new ExpandedContentModal("Certyfikat", ViewModel.EndPointCertificate).ShowDialog();
        }

        private void ShowSiteConfig_Click(object sender, RoutedEventArgs e)
        {
            new ExpandedContentModal("Konfiguracja witryny", ViewModel.EndpointSiteConfig).ShowDialog();
        }

        private void ServiceUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so each change is copied here.
            ViewModel.ServiceUserPassword = ServiceUserPassword.Password;
        }
    }
}
